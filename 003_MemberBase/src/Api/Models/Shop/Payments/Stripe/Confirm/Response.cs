/*
 * Reply to a Stripe confirmation with the purchased order. Its errors use the shared Brasalia.Core
 * error model, as the cash checkout reply does.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Shop.Payments.Stripe.Confirm
{
    public class Response : Brasalia.Core.Api.ResponseMessage
    {
        [JsonProperty("errors")]
        public List<Brasalia.Core.Api.Models.Serialize.Error.Index> Errors { get; set; }

        [JsonProperty("order")]
        public Member.Base.Api.Models.Serialize.Order.Purchased Order { get; set; }
    }
}
