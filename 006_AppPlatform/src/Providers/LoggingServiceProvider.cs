/*
 * Routes log messages to the registered logging services whose level matches the call, and keeps a
 * text copy of each debug-level output in a file in the cache directory. On construction, the
 * previous run's file is moved to a backup file, so GetLogsBackup returns the last session's log
 * while the current one grows. One lock object guards the backup, append and read steps. SetUserId
 * reaches only the error-level services.
 */
using App.Platform.Exceptions;
using App.Platform.Services.LoggingService;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Essentials;
using FileInfo = System.IO.FileInfo;
using File = System.IO.File;
using Path = System.IO.Path;
using IOException = System.IO.IOException;

namespace App.Platform.Providers
{
    /// <inheritdoc cref="ILoggingServiceProvider"/>
    public class LoggingServiceProvider : ILoggingServiceProvider
    {
        private string LogsFilePath { get; }

        private string LogsBackupFilePath { get; }

        private readonly object _locker = new object();

        private readonly IEnumerable<ILoggingService> _loggers;

        /// <inheritdoc cref="LoggingServiceProvider"/>
        public LoggingServiceProvider(IEnumerable<ILoggingService> loggers)
        {
            LogsFilePath = Path.Combine(FileSystem.CacheDirectory, "logs.txt");
            LogsBackupFilePath = Path.Combine(FileSystem.CacheDirectory, "logs_backup.txt");

            _loggers = loggers;

            BackupLogs();
        }

        private void BackupLogs()
        {
            lock (_locker)
            {
                if (File.Exists(LogsFilePath))
                {
                    // The backup is deleted and then overwritten by the copy, so only one previous
                    // session is kept. Deleting the live file afterwards starts this session with
                    // an empty log.
                    File.Delete(LogsBackupFilePath);
                    File.Copy(LogsFilePath, LogsBackupFilePath, true);
                    File.Delete(LogsFilePath);
                }
            }
        }

        /// <inheritdoc cref="ILoggingServiceProvider.Debug(string, string, string)"/>
        public void Debug(string message, string sourceFilePath = "", string memberName = "")
            => Log(message, LoggingLevel.Debug, null, null, sourceFilePath, memberName);

        /// <inheritdoc cref="ILoggingServiceProvider.Debug(Exception, string, string, string)"/>
        public void Debug(Exception exception = null, string attachmentText = null, string sourceFilePath = "", string memberName = "")
            => Log(null, LoggingLevel.Debug, exception, attachmentText, sourceFilePath, memberName);

        /// <inheritdoc cref="ILoggingServiceProvider.Error(Exception, string, string, string)"/>
        public void Error(
            Exception exception,
            string attachmentText = null,
            [CallerFilePath] string sourceFilePath = "",
            [CallerMemberName] string memberName = "")
        {
            // Example: attachmentText "id=5" with a plain exception gives "\nATTACHMENTS:\nid=5";
            // a BaseException also appends its own attachment string on a new line.
            var attachments = $"\nATTACHMENTS:\n{attachmentText}" +
                              (exception is BaseException baseException ? $"\n{baseException.GetAttachmentString()}" : "");

            Log(null, LoggingLevel.Error, exception, attachments, sourceFilePath, memberName);
        }

        private void Log(
            string message,
            LoggingLevel level,
            Exception exception,
            string attachmentText,
            [CallerFilePath] string sourceFilePath = "",
            [CallerMemberName] string memberName = "")
        {
            // Prefixes the caller's file name and member, e.g. "/src/Foo.cs", "Run" and "done"
            // become "Foo.cs::Run::done"; a null message leaves a trailing "::".
            message = $"{Path.GetFileName(sourceFilePath)}::{memberName}::{message}";

            foreach (var logger in _loggers.Where(x => x.Level == level))
            {
                var fullMessage = logger.Log(message, exception, attachmentText);

                // Only debug-level services reach the file, so error logging never writes here.
                // That is what lets WriteToLogs report its own IOException through Error without
                // looping.
                if (logger.Level == LoggingLevel.Debug)
                {
                    WriteToLogs(fullMessage);
                }
            }
        }

        private void WriteToLogs(string content)
        {
            try
            {
                lock (_locker)
                {
                    File.AppendAllText(LogsFilePath, content);
                }
            }
            catch (IOException ex)
            {
                Error(ex);
            }
        }

        /// <inheritdoc cref="ILoggingServiceProvider.GetLogsBackup"/>
        public string GetLogsBackup()
        {
            // Stays empty when no backup exists or reading fails, so callers get a string rather
            // than an exception for IO errors.
            var logsText = string.Empty;
            try
            {
                lock (_locker)
                {
                    if (File.Exists(LogsBackupFilePath))
                    {
                        logsText = File.ReadAllText(LogsBackupFilePath);
                    }
                }
            }
            catch (IOException ex)
            {
                Error(ex);
            }

            return logsText;
        }

        /// <inheritdoc cref="ILoggingServiceProvider.ClearLogs"/>
        public void ClearLogs()
        {
            File.Delete(LogsFilePath);
        }

        /// <inheritdoc cref="ILoggingServiceProvider.SetUserId"/>
        public void SetUserId(string userId)
        {
            // Only services configured at error level receive the user id; debug services are left
            // as they are.
            foreach (var logger in _loggers.Where(x => x.Level == LoggingLevel.Error))
            {
                logger.SetUserId(userId);
            }
        }
    }
}
