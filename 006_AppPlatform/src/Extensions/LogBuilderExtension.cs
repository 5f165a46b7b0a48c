/*
 * Appends a line to a log builder's text and returns the whole updated text.
 */
using App.Platform.Services.LoggingService;
using System;

namespace App.Platform.Extensions
{
    public static class LogBuilderExtension
    {
        public static string Append(this LogBuilder builder, string append)
        {
            return builder.Text += Environment.NewLine + append;
        }
    }
}
