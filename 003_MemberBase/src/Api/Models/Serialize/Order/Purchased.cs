using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Serialize.Order
{
    /// <summary>
    /// An order after checkout.
    /// </summary>
    public class Purchased
    {
        [JsonProperty("id")]
        public long Id { get; set; }
    }
}
