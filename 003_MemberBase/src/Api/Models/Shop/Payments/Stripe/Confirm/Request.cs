/*
 * Stripe confirmation request that names the order by id and passes a payment intent token, where
 * the checkout request passes a payment method token.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Shop.Payments.Stripe.Confirm
{
    public class Request : Brasalia.Core.Api.RequestMessage
    {
        [JsonProperty("stripe")]
        public StripeHash Stripe { get; set; }

        public class StripeHash
        {
            [JsonProperty("order_id")]
            public long OrderId { get; set; }

            [JsonProperty("payment_intent_token")]
            public string PaymentIntentToken { get; set; }
        }
    }
}
