/*
 * Request body for listing workouts, serialized with Newtonsoft.Json. It has a filters hash (text,
 * category ids, tag ids and several optional flags), a start and count window, and sort flags for
 * title and creation time.
 */
using Brasalia.Core.Api;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Member.Base.Api.Models.Workouts.Index
{
    public class Request : RequestMessage
    {
        [JsonProperty("unified_filters")]
        public UnifiedFiltersHash UnifiedFilters { get; set; }

        [JsonProperty("limit")]
        public LimitHash Limit { get; set; }

        [JsonProperty("unified_sorting")]
        public UnifiedSortingHash UnifiedSorting { get; set; }

        public class UnifiedFiltersHash
        {
            [JsonProperty("fulltext")]
            public string Fulltext { get; set; }

            /// <summary>
            /// Category ids are an array and tag ids a list; both serialize as JSON arrays, and a
            /// null one is written as null under default settings.
            /// </summary>
            [JsonProperty("category_ids")]
            public long[] CategoryIds { get; set; }

            /// <summary>
            /// Each nullable flag can be left as null instead of true or false.
            /// </summary>
            [JsonProperty("my")]
            public bool? My { get; set; }

            [JsonProperty("disabled")]
            public bool? Disabled { get; set; }

            [JsonProperty("starred")]
            public bool? Starred { get; set; }

            [JsonProperty("tag_ids")]
            public List<long> TagIds { get; set; }
        }

        public class LimitHash
        {
            /// <summary>
            /// Start and Count default to 0 when not assigned, because they are plain longs.
            /// </summary>
            [JsonProperty("start")]
            public long Start { get; set; }

            [JsonProperty("count")]
            public long Count { get; set; }
        }

        public class UnifiedSortingHash
        {
            /// <summary>
            /// The sort flags are nullable, so either one, both or neither can be set.
            /// </summary>
            [JsonProperty("title")]
            public bool? Title { get; set; }

            [JsonProperty("created_at")]
            public bool? CreatedAt { get; set; }
        }
    }
}
