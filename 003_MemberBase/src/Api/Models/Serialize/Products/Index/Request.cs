/*
 * Product list query that pairs filters with the Limit paging window defined beside it, sent under
 * "limit".
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Serialize.Products.Index
{
    public class Request : Brasalia.Core.Api.RequestMessage
    {
        [JsonProperty("unified_filters")]
        public UnifiedFilters UnifiedFilters { get; set; }

        [JsonProperty("limit")]
        public Limit Limit { get; set; }
    }
}
