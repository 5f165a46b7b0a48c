using System;
using System.Runtime.CompilerServices;

namespace App.Platform.Providers
{
    /// <summary>
    /// Sends log entries to every registered logger and keeps the local log file.
    /// </summary>
    public interface ILoggingServiceProvider
    {
        void Debug(string message, string sourceFilePath = "", string memberName = "");

        void Debug(Exception exception = null, string attachmentText = null, string sourceFilePath = "", string memberName = "");

        void Error(Exception exception, string attachmentText = null, [CallerFilePath] string sourceFilePath = "", [CallerMemberName] string memberName = "");

        /// <summary>
        /// The previous run's log.
        /// </summary>
        string GetLogsBackup();

        void SetUserId(string userId);
    }
}
