/*
 * Exception that can carry an arbitrary attachment object next to its message, and renders that
 * attachment as text on request.
 */
using System;
using Newtonsoft.Json;

namespace App.Platform.Exceptions
{
    public class BaseException : Exception
    {
        public object Attachment { get; set; }

        public BaseException()
        {
        }

        public BaseException(string message)
            : base(message)
        {
        }

        public BaseException(string message, object attachment)
            : base(message)
        {
            Attachment = attachment;
        }

        public BaseException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public BaseException(string message, Exception innerException, object attachment)
            : base(message, innerException)
        {
            Attachment = attachment;
        }

        /// <summary>
        /// Strings come back unchanged, other objects as indented JSON through Json.NET, and a
        /// missing attachment as null.
        /// </summary>
        public string GetAttachmentString()
        {
            if (Attachment is string)
            {
                return (string)Attachment;
            }
            
            if (Attachment != null)
            {
                return JsonConvert.SerializeObject(Attachment, Formatting.Indented);
            }

            return null;
        }
    }
}
