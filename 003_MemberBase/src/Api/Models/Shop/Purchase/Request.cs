/*
 * Request body of a shop purchase: the purchase forms, an optional target user id and location id,
 * the URLs sent as success_url and failure_url, and a promocode string, all mapped by Newtonsoft
 * JSON property names.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Shop.Purchase
{
    public class Request : Brasalia.Core.Api.RequestMessage
    {
        [JsonProperty("purchases")]
        public List<Member.Base.Api.Models.Serialize.Purchase.Form> Purchases { get; set; }

        [JsonProperty("target_user_id")]
        public long? TargetUserId { get; set; }

        [JsonProperty("success_url")]
        public string SuccessUrl { get; set; }

        [JsonProperty("failure_url")]
        public string FailureUrl { get; set; }

        [JsonProperty("location_id")]
        public long? LocationId { get; set; }

        [JsonProperty("promocode")]
        public string Promocode { get; set; }
    }
}
