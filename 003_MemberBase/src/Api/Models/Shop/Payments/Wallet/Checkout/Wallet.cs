/*
 * JSON body for wallet checkout that carries one order id under the key order_id.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Shop.Payments.Wallet.Checkout
{
    public class Wallet
    {
        [JsonProperty("order_id")]
        public long OrderId { get; set; }
    }
}
