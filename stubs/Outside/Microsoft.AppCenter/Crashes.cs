// Stand-in for Microsoft.AppCenter.Crashes (not served here): errors and crashes are written to the local log,
// attachments included.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Microsoft.AppCenter.Crashes
{
    /// <summary>
    /// The stub calls this callback inside the unhandled-exception handler, as the crash happens,
    /// whereas App Center's SDK saves the crash and asks for attachments only when it later sends
    /// that report.
    /// </summary>
    public delegate IEnumerable<ErrorAttachmentLog> GetErrorAttachmentsCallback(ErrorReport report);

    /// <summary>A crash of the app.</summary>
    public class ErrorReport
    {
        internal ErrorReport(Exception exception)
        {
            Exception = exception;
        }

        internal Exception Exception { get; }
    }

    public class ErrorAttachmentLog
    {
        internal string Text { get; private set; }

        internal string FileName { get; private set; }

        public static ErrorAttachmentLog AttachmentWithText(string text, string fileName)
        {
            return new ErrorAttachmentLog { Text = text, FileName = fileName };
        }
    }

    public class Crashes
    {
        static bool _watching;

        /// <summary>Asked for the attachments of a crash report.</summary>
        public static GetErrorAttachmentsCallback GetErrorAttachments { private get; set; }

        public static void TrackError(Exception exception, IDictionary<string, string> properties = null, params ErrorAttachmentLog[] attachments)
        {
            Write("error", exception, properties, attachments);
        }

        /// <summary>Logs an unhandled exception as a crash report.</summary>
        internal static void Watch()
        {
            if (_watching)
            {
                return;
            }

            _watching = true;
            AppDomain.CurrentDomain.UnhandledException += (sender, e) =>
            {
                var exception = e.ExceptionObject as Exception;
                Write("crash", exception, null, GetErrorAttachments?.Invoke(new ErrorReport(exception)));
            };
        }

        static void Write(string kind, Exception exception, IDictionary<string, string> properties, IEnumerable<ErrorAttachmentLog> attachments)
        {
            var line = $"{kind} user={AppCenter.UserId} {JsonConvert.SerializeObject(properties)}{Environment.NewLine}{exception}";
            foreach (var attachment in attachments ?? new ErrorAttachmentLog[0])
            {
                if (attachment != null)
                {
                    line += $"{Environment.NewLine}-- {attachment.FileName}{Environment.NewLine}{attachment.Text}";
                }
            }

            AppCenter.Write(line);
        }
    }
}
