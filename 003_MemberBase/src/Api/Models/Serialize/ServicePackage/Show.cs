using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Serialize.ServicePackage
{
    /// <summary>
    /// A package's full details.
    /// </summary>
    public class Show : Index
    {
        [JsonProperty("service_package_image_url")]
        public string ServicePackageImageUrl { get; set; }

        [JsonProperty("video")]
        public VideoHash Video { get; set; }

        /// <summary>
        /// The package as the payment pages show it; free when its price is nothing.
        /// </summary>
        public Member.Base.Pages.Payment.PurchaseProduct ToPurchaseProduct()
        {
            return new Member.Base.Pages.Payment.PurchaseProduct { Name = Name, Price = Price, CustomPrice = CustomPrice, IsFree = (GetCorrectPrice()?.Amount ?? 0) <= 0 };
        }

        public class VideoHash
        {
            [JsonProperty("file_url")]
            public string FileUrl { get; set; }
        }
    }
}
