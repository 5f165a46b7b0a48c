/*
 * Request body for listing workout categories, serialized with Newtonsoft.Json as three nested
 * hashes. One holds the filters, one the priority sort flag, and one a start and count window.
 */
using Brasalia.Core.Api;
using Newtonsoft.Json;

namespace Member.Base.Api.Models.WorkoutCategories.Index
{
    public class Request : RequestMessage
    {
        [JsonProperty("unified_filters")]
        public UnifiedFiltersHash UnifiedFilters { get; set; }

        [JsonProperty("unified_sorting")]
        public UnifiedSortingHash UnifiedSorting { get; set; }

        [JsonProperty("limit")]
        public LimitHash Limit { get; set; }

        public class UnifiedFiltersHash
        {
            [JsonProperty("id")]
            public string Id { get; set; }

            [JsonProperty("fulltext")]
            public string Fulltext { get; set; }

            /// <summary>
            /// The filter and sort flags are nullable so they can be left unset. Newtonsoft's
            /// default settings still write an unset flag as a JSON null, not as false.
            /// </summary>
            [JsonProperty("hidden")]
            public bool? Hidden { get; set; }

            [JsonProperty("starred")]
            public bool? Starred { get; set; }

            /// <summary>
            /// ClubId is nullable like the flags, so the club filter can be left unset.
            /// </summary>
            [JsonProperty("club_id")]
            public long? ClubId { get; set; }
        }

        public class UnifiedSortingHash
        {
            [JsonProperty("priority")]
            public bool? Priority { get; set; }
        }

        public class LimitHash
        {
            /// <summary>
            /// Start and Count are non-nullable longs, so a LimitHash created without values sends
            /// 0 for both.
            /// </summary>
            [JsonProperty("start")]
            public long Start { get; set; }

            [JsonProperty("count")]
            public long Count { get; set; }
        }
    }
}
