/*
 * Maps one JSON opening-hours record onto typed properties through Newtonsoft.Json, using
 * snake_case keys; the start and end times stay raw strings, so any parsing is left to callers.
 */
using Newtonsoft.Json;


namespace Member.Base.Api.Models.Serialize.DirectoryOpeningHours
{

    public class Index
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("directory_id")]
        public long DirectoryId { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("start_time")]
        public string StartTime { get; set; }

        [JsonProperty("end_time")]
        public string EndTime { get; set; }
    }
}
