/*
 * Response to the workout listing: the returned workout index entries under "workouts" plus a
 * "count" value.
 */
using Brasalia.Core.Api;
using System.Collections.Generic;
using Member.Base.Api.Models.Serialize.Workout;
using Newtonsoft.Json;

namespace Member.Base.Api.Models.Workouts.Index
{
    public class Response : ResponseMessage
    {
        [JsonProperty("workouts")]
        public List<Serialize.Workout.Index> Workouts { get; set; }

        [JsonProperty("count")]
        public long Count { get; set; }
    }
}
