/*
 * Holds one settable text value and has no behaviour of its own.
 */
namespace App.Platform.Services.LoggingService
{
    public class LogBuilder
    {
        public string Text { get; set; }
    }
}
