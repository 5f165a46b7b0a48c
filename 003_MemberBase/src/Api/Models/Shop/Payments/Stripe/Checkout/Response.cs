/*
 * Reply to a Stripe checkout with the purchased order and a list of errors. The errors use the
 * StripeErrorIndex model, not the shared error model used by the other replies.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Shop.Payments.Stripe.Checkout
{
    public class Response : Brasalia.Core.Api.ResponseMessage
    {
        [JsonProperty("errors")]
        public List<Member.Base.Api.Models.Serialize.Error.StripeErrorIndex> Errors { get; set; }

        [JsonProperty("order")]
        public Member.Base.Api.Models.Serialize.Order.Purchased Order { get; set; }
    }
}
