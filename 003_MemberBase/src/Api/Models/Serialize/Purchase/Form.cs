/*
 * Describes a purchase line that Newtonsoft.Json writes for the server. The promocode apply
 * request sends a list of these, so a discount can be worked out for the whole basket.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Serialize.Purchase
{
    /// <summary>
    /// One line of a purchase: what kind of product, which one, how many.
    /// </summary>
    public class Form
    {
        [JsonProperty("product_type")]
        public ProductTypeEnum ProductType { get; set; }

        /// <summary>
        /// ProductId only means something together with ProductType, since the id is looked up
        /// among items of that kind.
        /// </summary>
        [JsonProperty("product_id")]
        public long ProductId { get; set; }

        [JsonProperty("quantity")]
        public int Quantity { get; set; }

        /// <summary>
        /// Each EnumMember Value is the snake_case name the API uses for that product kind.
        /// Changing a Value changes what the server receives, while renaming the C# member does
        /// not.
        /// </summary>
        public enum ProductTypeEnum
        {
            [EnumMember(Value = "service_package")]
            ServicePackage,
            [EnumMember(Value = "bundle")]
            Bundle,
            [EnumMember(Value = "topup_product")]
            TopupProduct,
            [EnumMember(Value = "content_provider_product")]
            ContentProviderProduct,
        }
    }
}
