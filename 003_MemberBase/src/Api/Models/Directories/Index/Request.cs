/*
 * Directory list query with two optional nested objects: "unified_filters" carries a fulltext
 * string and a list of region ids, and "unified_sorting" carries a name sort flag.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Directories.Index
{
    public class Request : Brasalia.Core.Api.RequestMessage
    {
        [JsonProperty("unified_filters")]
        public UnifiedFiltersHash UnifiedFilters { get; set; }

        [JsonProperty("unified_sorting")]
        public UnifiedSortingHash UnifiedSorting { get; set; }

        public class UnifiedFiltersHash
        {
            [JsonProperty("fulltext")]
            public string Fulltext { get; set; }

            [JsonProperty("region_ids")]
            public List<string> RegionIds { get; set; }
        }

        public class UnifiedSortingHash
        {
            /// <summary>
            /// Nullable, so the name sort has three states: true, false or no value.
            /// </summary>
            [JsonProperty("name")]
            public bool? Name { get; set; }
        }
    }
}
