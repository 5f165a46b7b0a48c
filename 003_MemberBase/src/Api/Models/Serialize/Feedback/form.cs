/*
 * Holds a feedback submission sent as JSON, along with any errors returned for it. Filename is
 * written even when it is null, so the filename key is always present in the serialized output.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Serialize.Feedback
{
    public class Form
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("send_to_user_id")]
        public long? SendToUserId { get; set; }

        [JsonProperty("text")]
        public string Text { get; set; }

        [JsonProperty("filename", NullValueHandling = NullValueHandling.Include)]
        public Brasalia.Core.Api.Fields.Attachment Filename { get; set; }

        [JsonProperty("errors")]
        public List<Brasalia.Core.Api.Models.Serialize.Error.Index> Errors { get; set; }
    }

}
