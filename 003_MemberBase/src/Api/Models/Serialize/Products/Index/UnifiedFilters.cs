/*
 * Holds the full-text search term for product lists, sent under the JSON key fulltext.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Serialize.Products.Index
{
    public class UnifiedFilters
    {
        [JsonProperty("fulltext")]
        public string Fulltext { get; set; }
    }
}
