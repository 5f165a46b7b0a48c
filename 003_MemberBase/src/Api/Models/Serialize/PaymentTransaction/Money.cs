/*
 * Data model for a paid transaction line: product name, quantity, total as money, an optional paid
 * time and a receipt link. The total is held as given and is not derived from the quantity here.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Serialize.PaymentTransaction
{
    /// <summary>
    /// One paid line of the member's transactions history.
    /// </summary>
    public class Money
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("product_name")]
        public string ProductName { get; set; }

        [JsonProperty("quantity")]
        public long Quantity { get; set; }

        [JsonProperty("total")]
        public Brasalia.Core.Api.Fields.Money Total { get; set; }

        [JsonProperty("paid_at")]
        public DateTime? PaidAt { get; set; }

        [JsonProperty("receipt_url")]
        public string ReceiptUrl { get; set; }
    }
}
