/*
 * Response of a shop purchase, carrying the payment intent the server returns under
 * payment_intent.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Shop.Purchase
{
    public class Response : Brasalia.Core.Api.ResponseMessage
    {
        [JsonProperty("payment_intent")]
        public Member.Base.Api.Models.PaymentIntent PaymentIntent { get; set; }
    }
}
