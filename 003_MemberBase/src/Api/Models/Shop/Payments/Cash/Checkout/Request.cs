/*
 * Cash checkout request that names the order to pay by its id, inside a nested hash under the cash
 * key.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Shop.Payments.Cash.Checkout
{
    public class Request : Brasalia.Core.Api.RequestMessage
    {
        [JsonProperty("cash")]
        public СashHash Сash { get; set; }

        public class СashHash
        {
            [JsonProperty("order_id")]
            public long OrderId { get; set; }
        }
    }
}
