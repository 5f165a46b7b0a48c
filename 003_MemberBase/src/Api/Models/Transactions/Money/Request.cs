/*
 * Request for a page of money transactions. limit picks the page through its start and count
 * values, and unified_filters narrows the results by a since/till date range and an income flag.
 * The limit values are plain longs, while every filter is nullable.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Transactions.Money
{
    public class Request : Brasalia.Core.Api.RequestMessage
    {
        [JsonProperty("limit")]
        public LimitHash Limit { get; set; }

        [JsonProperty("unified_filters")]
        public UnifiedFiltersHash UnifiedFilters { get; set; }

        public class LimitHash
        {
            [JsonProperty("start")]
            public long Start { get; set; }

            [JsonProperty("count")]
            public long Count { get; set; }
        }

        public class UnifiedFiltersHash
        {
            [JsonProperty("since")]
            public DateTime? Since { get; set; }

            [JsonProperty("till")]
            public DateTime? Till { get; set; }

            [JsonProperty("income")]
            public bool? Income { get; set; }
        }
    }
}
