/*
 * Holds the short form of a door, mapped by Newtonsoft.Json from snake_case JSON keys;
 * DoorAccessLog entries embed this shape in their door field.
 */
using Newtonsoft.Json;

namespace Member.Base.Api.Models.Serialize.Door
{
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
    }
}
