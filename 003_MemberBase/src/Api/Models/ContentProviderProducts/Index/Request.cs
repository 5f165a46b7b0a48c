/*
 * Request for content provider products, with optional filters on inactive state and category ids
 * inside unified_filters.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.ContentProviderProducts.Index
{
    public class Request : Brasalia.Core.Api.RequestMessage
    {
        [JsonProperty("unified_filters")]
        public UnifiedFiltersHash UnifiedFilters { get; set; }

        public class UnifiedFiltersHash
        {
            [JsonProperty("inactive")]
            public bool? Inactive { get; set; }

            /// <summary>
            /// Category ids go out as strings, not numbers.
            /// </summary>
            [JsonProperty("category_ids")]
            public string[] CategoryIds { get; set; }
        }
    }
}
