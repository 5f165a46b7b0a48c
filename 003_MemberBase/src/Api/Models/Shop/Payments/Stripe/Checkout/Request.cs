/*
 * Stripe checkout request for one order, nesting the order id, a payment method token and a saved
 * credit card id.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Shop.Payments.Stripe.Checkout
{
    public class Request : Brasalia.Core.Api.RequestMessage
    {
        [JsonProperty("stripe")]
        public StripeHash Stripe { get; set; }

        public class StripeHash
        {
            [JsonProperty("order_id")]
            public long OrderId { get; set; }

            [JsonProperty("payment_method_token")]
            public string PaymentMethodToken { get; set; }

            /// <summary>
            /// CreditCardId is nullable, so it can be left unset when the payment method token is
            /// sent instead.
            /// </summary>
            [JsonProperty("credit_card_id")]
            public long? CreditCardId { get; set; }
        }
    }
}
