/*
 * Wraps a feed entry: Index carries the entry id and nests a Lookup that holds the content itself.
 * Lookup's nullable Kind lets a missing or null kind key deserialize with no value, and the enum's
 * EnumMember strings give the lower-case wire names.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Serialize.FeedItem
{
    public class Index
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("item")]
        public Lookup Item { get; set; }
    }

    public class Lookup
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("image_url")]
        public string ImageUrl { get; set; }

        [JsonProperty("categories")]
        public List<string> Categories { get; set; }

        /// <summary>
        /// Bound to the JSON key file_url, although the property is named MediaFileUrl.
        /// </summary>
        [JsonProperty("file_url")]
        public string MediaFileUrl { get; set; }

        /// <summary>
        /// Nullable and distinct from None: null means the key was absent or null, while None needs
        /// an explicit "none" string.
        /// </summary>
        [JsonProperty("kind")]
        public KindEnum? Kind { get; set; }

        public enum KindEnum
        {
            [System.Runtime.Serialization.EnumMember(Value = "none")]
            None, 

            [System.Runtime.Serialization.EnumMember(Value = "video")]
            Video, 

            [System.Runtime.Serialization.EnumMember(Value = "pdf")]
            Pdf, 

            [System.Runtime.Serialization.EnumMember(Value = "text")]
            Text,

            [System.Runtime.Serialization.EnumMember(Value = "preview")]
            Preview, 

            [System.Runtime.Serialization.EnumMember(Value = "timer")]
            Timer, 

        }
    }
}
