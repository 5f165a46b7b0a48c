/*
 * Service package query in three parts: unified filters narrow the list, unified sorting orders
 * it, and limit selects a slice of it. Each filter is either nullable or a reference, so any of
 * them can be left unset. Category, location, tag, credit service and trainer filters can all be
 * combined with a full-text term.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.ServicePackages.Index
{
    public class Request : Brasalia.Core.Api.RequestMessage
    {
        [JsonProperty("unified_filters")]
        public UnifiedFiltersHash UnifiedFilters { get; set; }

        [JsonProperty("unified_sorting")]
        public UnifiedSortingHash UnifiedSorting { get; set; }

        [JsonProperty("limit")]
        public LimitHash Limit { get; set; }

        public class UnifiedFiltersHash
        {
            [JsonProperty("fulltext")]
            public string Fulltext { get; set; }

            [JsonProperty("service_category_id")]
            public long? ServiceCategoryId { get; set; }

            [JsonProperty("location_id")]
            public long? LocationId { get; set; }

            /// <summary>
            /// These are arrays of ids, so null and an empty array are different values in the
            /// written JSON.
            /// </summary>
            [JsonProperty("tag_ids")]
            public long[] TagIds { get; set; }

            [JsonProperty("credit_service_ids")]
            public long[] CreditServiceIds { get; set; }

            [JsonProperty("trainer_id")]
            public long? TrainerId { get; set; }

            [JsonProperty("trainer_as_payee_id")]
            public long? TrainerAsPayeeId { get; set; }
        }

        public class UnifiedSortingHash
        {
            /// <summary>
            /// A nullable flag under the position key; null leaves the sorting unset.
            /// </summary>
            [JsonProperty("position")]
            public bool? Position { get; set; }
        }

        /// <summary>
        /// Start and Count are plain longs, so a LimitHash that is set always writes both, with 0
        /// for any value left unassigned.
        /// </summary>
        public class LimitHash
        {
            [JsonProperty("start")]
            public long Start { get; set; }

            [JsonProperty("count")]
            public long Count { get; set; }
        }
    }
}
