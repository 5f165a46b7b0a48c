/*
 * Data model that pairs an occurrence client spot id with the room map spot it refers to.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Serialize.OccurrenceClientSpot
{
    public class Index
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("room_map_spot")]
        public RoomMapSpot.Index RoomMapSpot { get; set; }
    }
}
