/*
 * Response to the category listing: a list of serialized category entries in "data" plus a "count"
 * value sent with them.
 */
using Brasalia.Core.Api;
using System.Collections.Generic;
using Member.Base.Api.Models.Serialize.Workout;
using Member.Base.Api.Models.Serialize.WorkoutCategory;
using Newtonsoft.Json;

namespace Member.Base.Api.Models.WorkoutCategories.Index
{
    public class Response : ResponseMessage
    {
        [JsonProperty("data")]
        public List<Serialize.WorkoutCategory.Index> Data { get; set; }

        [JsonProperty("count")]
        public long Count { get; set; }
    }
}
