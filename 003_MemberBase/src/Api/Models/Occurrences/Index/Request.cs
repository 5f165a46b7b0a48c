/*
 * Occurrence list query that combines a paging window, filters and an optional client id.
 * Single-value filters are nullable scalars, while the trainer, service category, location and
 * service tag filters are arrays of ids. A client id exists both at the top level and inside the
 * filters as two independent properties, so setting one leaves the other null.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Occurrences.Index
{
    /// <summary>
    /// Occurrence list query: paging, filters and the client it is for.
    /// </summary>
    public class Request : Brasalia.Core.Api.RequestMessage
    {
        [JsonProperty("limit")]
        public LimitHash Limit { get; set; }

        [JsonProperty("unified_filters")]
        public UnifiedFiltersHash UnifiedFilters { get; set; }

        [JsonProperty("client_id")]
        public long? ClientId { get; set; }

        /// <summary>
        /// Paging window whose fields are non-nullable, so an unset window is start 0 and count 0.
        /// </summary>
        public class LimitHash
        {
            [JsonProperty("start")]
            public long Start { get; set; }

            [JsonProperty("count")]
            public long Count { get; set; }
        }

        public class UnifiedFiltersHash
        {
            /// <summary>
            /// Since and till are each nullable, so either end of the date range may stay open.
            /// </summary>
            [JsonProperty("since")]
            public DateTime? Since { get; set; }

            [JsonProperty("till")]
            public DateTime? Till { get; set; }

            [JsonProperty("service_id")]
            public long? ServiceId { get; set; }

            /// <summary>
            /// Array filters stay null when unset and can carry several ids at once.
            /// </summary>
            [JsonProperty("trainer_id")]
            public long[] TrainerId { get; set; }

            [JsonProperty("activity_category_id")]
            public long? ActivityCategoryId { get; set; }

            [JsonProperty("service_category_id")]
            public long[] ServiceCategoryId { get; set; }

            [JsonProperty("location_id")]
            public long[] LocationId { get; set; }

            [JsonProperty("service_tag_ids")]
            public long[] ServiceTagIds { get; set; }

            [JsonProperty("client_id")]
            public long? ClientId { get; set; }

            /// <summary>
            /// The three flags are nullable, so each is true, false or unset.
            /// </summary>
            [JsonProperty("individual")]
            public bool? Individual { get; set; }

            [JsonProperty("starred")]
            public bool? Starred { get; set; }

            [JsonProperty("visible_on_schedule")]
            public bool? VisibleOnSchedule { get; set; }
        }
    }
}
