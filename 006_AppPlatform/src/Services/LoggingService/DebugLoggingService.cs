/*
 * Formats log entries into text and returns them rather than writing them anywhere, which leaves
 * output to the caller. SetUserId does nothing.
 */
using System;
using System.Collections.Generic;
using App.Platform.Providers;

namespace App.Platform.Services.LoggingService
{
    public class DebugLoggingService : ILoggingService
    {
        public LoggingLevel Level { get; } = LoggingLevel.Debug;

        public string Log(
            string message,
            Exception exception = null,
            Dictionary<string, string> properties = null,
            string attachmentText = null)
        {
            // A null message becomes empty text. The exception's message and stack trace, then any
            // attachment, are each added on new lines.
            var log = message ?? "";
            if (exception != null)
            {
                log += "\n" + exception.Message + "\n" + exception.StackTrace;
            }
            if (!string.IsNullOrEmpty(attachmentText))
            {
                log += $"\nAttachment Text::\n{attachmentText}";
            }

            // Each entry is stamped with the local time and closed with the LOG_LINE separator,
            // which the path overload also appends.
            return $"\n[{DateTime.Now}]: {log}\n==========LOG_LINE==========";
        }

        public string Log(
            string message,
            Exception exception = null,
            string attachmentText = null)
        {
            return Log(message, exception, null, attachmentText);
        }

        public string Log(
            string path,
            string message)
        {
            return path + "\n" + message + "\n==========LOG_LINE==========";
        }

        public void SetUserId(string userId)
        {
        }
    }
}
