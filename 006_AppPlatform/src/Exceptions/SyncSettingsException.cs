/*
 * Exception for settings synchronization failures, optionally wrapping an inner exception.
 */
using System;

namespace App.Platform.Exceptions
{
    public class SyncSettingsException : BaseException
    {
        public SyncSettingsException(string message) : base(message) { }
        public SyncSettingsException(string message, Exception innerException) : base(message, innerException) { }
    }
}
