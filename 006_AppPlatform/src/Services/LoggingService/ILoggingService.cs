using System;

namespace App.Platform.Services.LoggingService
{
    /// <summary>
    /// One destination for log entries of one level.
    /// </summary>
    public interface ILoggingService
    {
        LoggingLevel Level { get; }

        /// <summary>
        /// Records the entry and returns the text written locally.
        /// </summary>
        string Log(string message, Exception exception, string attachmentText);

        void SetUserId(string userId);
    }
}
