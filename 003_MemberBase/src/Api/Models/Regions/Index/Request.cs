/*
 * Region list query with an optional "unified_filters" object holding a nullable "disabled" flag
 * that can be true, false or unset.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Regions.Index
{
    public class Request : Brasalia.Core.Api.RequestMessage
    {
        [JsonProperty("unified_filters")]
        public UnifiedFiltersHash UnifiedFilters { get; set; }

        public class UnifiedFiltersHash
        {
            [JsonProperty("disabled")]
            public bool? Disabled { get; set; }
        }
    }
}
