/*
 * Gathers an occurrence's room layout from JSON: its trainer, the list of client spots, and the
 * map itself. The map binds to room_map but is named NewRoomMap, because C# forbids a member that
 * shares its enclosing class's name.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Serialize.Occurrence
{
    public class RoomMap
    {

        [JsonProperty("id")]
        public Int64 Id { get; set; }

        [JsonProperty("trainer")]
        public Brasalia.Core.Api.Models.Serialize.User.Lookup Trainer { get; set; }

        [JsonProperty("occurrence_client_spots")]
        public List<Member.Base.Api.Models.Serialize.OccurrenceClientSpot.Index> OccurrenceClientSpots { get; set; }

        [JsonProperty("room_map")]
        public Member.Base.Api.Models.Serialize.RoomMap.Index NewRoomMap { get; set; }

    }

}
