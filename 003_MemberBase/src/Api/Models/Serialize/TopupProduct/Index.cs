/*
 * Describes a top-up product as the product show reply carries it under topup_product, with a
 * Money price. Purchase.Form has a matching topup_product kind for buying it.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Serialize.TopupProduct
{
    /// <summary>
    /// A wallet top-up product.
    /// </summary>
    public class Index
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("price")]
        public Brasalia.Core.Api.Fields.Money Price { get; set; }
    }
}
