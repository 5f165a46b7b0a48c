/*
 * Describes one spot of a room map as the API sends it: its id, the number shown for it, the row
 * and side it sits in, and its disabled flag.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Serialize.RoomMapSpot
{
    public class Index
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("number")]
        public long Number { get; set; }

        [JsonProperty("row")]
        public long Row { get; set; }

        [JsonProperty("side")]
        public string Side { get; set; }

        [JsonProperty("disabled")]
        public bool Disabled { get; set; }
    }
}
