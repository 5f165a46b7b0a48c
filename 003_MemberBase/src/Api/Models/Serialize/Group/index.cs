/*
 * Maps a user group from JSON; member ids arrive in UserIds as one string rather than a list, so
 * splitting them is left to callers.
 */
using Newtonsoft.Json;

namespace Member.Base.Api.Models.Serialize.Group
{
    public class Index
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("disabled")]
        public bool? Disabled { get; set; }

        [JsonProperty("user_ids")]
        public string UserIds { get; set; }
    }
}
