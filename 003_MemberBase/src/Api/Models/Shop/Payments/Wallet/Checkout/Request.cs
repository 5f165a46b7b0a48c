/*
 * Wallet checkout request that sends its single payload object under the wallet key.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Shop.Payments.Wallet.Checkout
{
    public class Request : Brasalia.Core.Api.RequestMessage
    {
        [JsonProperty("wallet")]
        public Wallet Wallet { get; set; }
    }
}
