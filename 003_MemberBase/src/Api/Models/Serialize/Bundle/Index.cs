using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Serialize.Bundle
{
    /// <summary>
    /// A bundle of packages sold together for one cost.
    /// </summary>
    public class Index
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("cost")]
        public Brasalia.Core.Api.Fields.Money Cost { get; set; }

        /// <summary>
        /// The bundle as the payment pages show it; free when it costs nothing.
        /// </summary>
        public Member.Base.Pages.Payment.PurchaseProduct ToPurchaseProduct()
        {
            return new Member.Base.Pages.Payment.PurchaseProduct { Name = Name, Price = Cost, IsFree = (Cost?.Amount ?? 0) <= 0 };
        }
    }
}
