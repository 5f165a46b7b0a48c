/*
 * Request body that nests a card token under a "stripe" object, so it serializes as
 * {"stripe":{"token":...}}; the token stays null unless assigned.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.CreditCards.Update
{
    public class Request : Brasalia.Core.Api.RequestMessage
    {
        [JsonProperty("stripe")]
        public StripeHash Stripe { get; set; }

        public class StripeHash
        {
            [JsonProperty("token")]
            public string Token { get; set; }
        }
    }
}
