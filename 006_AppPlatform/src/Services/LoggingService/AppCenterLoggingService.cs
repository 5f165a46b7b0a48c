/*
 * Reports log entries to App Center Crashes as handled errors instead of producing text, so every
 * Log overload returns an empty string. A message without an exception is wrapped in a
 * BaseException so that it can still be tracked, and attachmentText is sent as a text attachment.
 */
using System;
using System.Collections.Generic;
using App.Platform.Exceptions;
using App.Platform.Providers;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Crashes;

namespace App.Platform.Services.LoggingService
{
    public class AppCenterLoggingService : ILoggingService
    {
        #region ILoggingService implementation

        public LoggingLevel Level { get; } = LoggingLevel.Error;

        public string Log(
            string message,
            Exception exception = null,
            Dictionary<string, string> properties = null,
            string attachmentText = null)
        {
            if (exception == null)
            {
                exception = new BaseException(message);
            }

            // The day-month-year_hour-minute pattern gives one file name per minute, so entries
            // logged within the same minute share a name.
            var fileName = $"logs_{DateTime.Now:dd-MM-yyyy_HH-mm}.txt";
            var log = ErrorAttachmentLog.AttachmentWithText(attachmentText, fileName);
            Crashes.TrackError(exception, properties, log);

            return string.Empty;
        }

        public string Log(string message, Exception exception, string attachmentText)
        {
            return Log(message, exception, null, attachmentText);
        }

        /// <summary>
        /// The path overload sends nothing to App Center.
        /// </summary>
        public string Log(string path, string message)
        {
            return string.Empty;
        }

        public void SetUserId(string userId)
        {
            AppCenter.SetUserId(userId);
        }
        #endregion
    }
}
