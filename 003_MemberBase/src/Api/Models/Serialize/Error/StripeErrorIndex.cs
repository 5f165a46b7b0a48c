using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Serialize.Error
{
    /// <summary>
    /// A card payment error; a 3-D Secure one carries what the check needs.
    /// </summary>
    public class StripeErrorIndex : Brasalia.Core.Api.Models.Serialize.Error.Index
    {
        [JsonProperty("options")]
        public OptionsHash Options { get; set; }

        public class OptionsHash
        {
            [JsonProperty("payment_intent_token")]
            public string PaymentIntentToken { get; set; }

            [JsonProperty("stripe_url")]
            public string StripeUrl { get; set; }
        }
    }
}
