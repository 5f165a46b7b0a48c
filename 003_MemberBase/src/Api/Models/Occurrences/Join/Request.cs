/*
 * Request with a nullable client id, lock version and room map spot id; each of them may be left
 * without a value.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Occurrences.Join
{
    public class Request : Brasalia.Core.Api.RequestMessage
    {
        [JsonProperty("client_id")]
        public long? ClientId { get; set; }

        [JsonProperty("lock_version")]
        public long? LockVersion { get; set; }

        [JsonProperty("room_map_spot_id")]
        public long? RoomMapSpotId { get; set; }
    }
}
