/*
 * Describes one door-access record from JSON: it nests the user and door lookups as whole objects
 * and keeps the timestamp as an unparsed string.
 */
using Newtonsoft.Json;

namespace Member.Base.Api.Models.Serialize.DoorAccessLog
{
    public class Index
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("user")]
        public Brasalia.Core.Api.Models.Serialize.User.Lookup User { get; set; }

        [JsonProperty("door")]
        public Member.Base.Api.Models.Serialize.Door.Lookup Door { get; set; }

        [JsonProperty("timestamp")]
        public string Timestamp { get; set; }
    }
}
