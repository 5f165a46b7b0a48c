using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Serialize.Users.Promocodes.Apply
{
    public class Response : Brasalia.Core.Api.ResponseMessage
    {
        /// <summary>
        /// The reply carries the resulting discount as a Discount.Show object under the discount
        /// key.
        /// </summary>
        [JsonProperty("discount")]
        public Member.Base.Api.Models.Serialize.Discount.Show Discount { get; set; }
    }
}
