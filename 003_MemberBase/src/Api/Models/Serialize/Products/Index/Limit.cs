/*
 * Paging window with start and count; both are non-nullable longs that default to 0.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Serialize.Products.Index
{
    public class Limit
    {
        [JsonProperty("start")]
        public long Start { get; set; }

        [JsonProperty("count")]
        public long Count { get; set; }
    }
}
