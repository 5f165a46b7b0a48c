/*
 * Request that nests a mandate id and an order id under "gocardless"; the order id is a
 * non-nullable long, so it is never null and defaults to 0 when left unset.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Gocardless.Subscribe
{
    public class Request : Brasalia.Core.Api.RequestMessage
    {
        [JsonProperty("gocardless")]
        public GocardlessHash Gocardless { get; set; }

        public class GocardlessHash
        {
            [JsonProperty("mandate_id")]
            public string MandateId { get; set; }

            [JsonProperty("order_id")]
            public long OrderId { get; set; }
        }
    }
}
