/*
 * Request that applies a promocode to a set of purchase lines. Each line is a Purchase.Form giving
 * a product type, an id and a quantity.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Serialize.Users.Promocodes.Apply
{
    public class Request : Brasalia.Core.Api.RequestMessage
    {
        [JsonProperty("promocode")]
        public string Promocode { get; set; }

        [JsonProperty("purchases")]
        public List<Member.Base.Api.Models.Serialize.Purchase.Form> Purchases { get; set; }
    }
}
