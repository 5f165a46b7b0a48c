/*
 * Services query built from unified filters and unified sorting. Every filter is nullable or a
 * reference, so a request can combine starred-only, activity category, service category, location
 * and full-text filters, or leave any of them unset.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Services.Index
{
    public class Request : Brasalia.Core.Api.RequestMessage
    {
        [JsonProperty("unified_filters")]
        public UnifiedFiltersHash UnifiedFilters { get; set; }

        [JsonProperty("unified_sorting")]
        public UnifiedSortingHash UnifiedSorting { get; set; }

        public class UnifiedFiltersHash
        {
            /// <summary>
            /// Starred is nullable, so null applies no filter on favourites, while true or false is
            /// sent as given.
            /// </summary>
            [JsonProperty("starred")]
            public bool? Starred { get; set; }

            [JsonProperty("activity_category_id")]
            public long? ActivityCategoryId { get; set; }

            [JsonProperty("service_category_id")]
            public long? ServiceCategoryId { get; set; }

            [JsonProperty("fulltext")]
            public string Fulltext { get; set; }

            [JsonProperty("location_id")]
            public long? LocationId { get; set; }
        }

        /// <summary>
        /// Name is a nullable flag under the name key, not a direction string; null leaves sorting
        /// by name unset.
        /// </summary>
        public class UnifiedSortingHash
        {
            [JsonProperty("name")]
            public bool? Name { get; set; }
        }
    }
}
