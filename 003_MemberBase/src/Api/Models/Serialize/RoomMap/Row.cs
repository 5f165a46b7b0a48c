using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Serialize.RoomMap
{
    /// <summary>
    /// Number of spots on each side of one row.
    /// </summary>
    public class Row
    {
        [JsonProperty("left")]
        public long? Left { get; set; }

        [JsonProperty("center")]
        public long? Center { get; set; }

        [JsonProperty("right")]
        public long? Right { get; set; }
    }
}
