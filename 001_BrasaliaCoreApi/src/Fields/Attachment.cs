using System;
using System.Runtime.Serialization;

using Newtonsoft.Json;

namespace Brasalia.Core.Api.Fields
{
    /// <summary>
    /// A file field of a request or reply: a server Url, or a local Path that is uploaded as the
    /// multipart part named Uid.
    /// </summary>
    public class Attachment
    {
        #region Uid

        public string Uid { get; set; } = Guid.NewGuid().ToString("N");

        #endregion

        #region Url

        public string Url { get; set; }

        #endregion

        #region Path

        public string Path { get; set; }

        #endregion

        #region ContentType

        public string ContentType { get; set; }

        #endregion

        #region HasFileAttached

        public bool HasFileAttached => !string.IsNullOrEmpty(Path);

        #endregion

        /// <summary>
        /// Kinds of file an attachment holds.
        /// </summary>
        public enum AttachmentTypeEnum
        {
            None,
            [EnumMember(Value = @"image")]
            Image,
            [EnumMember(Value = @"video")]
            Video,
            [EnumMember(Value = @"saved")]
            Saved
        }

        /// <summary>
        /// Writes the Uid of an attached file (the multipart part that carries it), else the Url;
        /// reads a Url string.
        /// </summary>
        public class Converter : JsonConverter
        {
            public override bool CanConvert(Type objectType) => objectType == typeof(Attachment);

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                return reader.TokenType == JsonToken.String ? new Attachment { Url = (string)reader.Value } : null;
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                var attachment = (Attachment)value;
                writer.WriteValue(attachment.HasFileAttached ? attachment.Uid : attachment.Url);
            }
        }
    }
}
