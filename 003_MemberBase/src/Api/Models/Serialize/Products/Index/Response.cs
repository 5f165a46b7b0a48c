/*
 * Response that maps the "topup_products" array to topup product items; if the key is absent, the
 * list stays null.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Serialize.Products.Index
{
    public class Response : Brasalia.Core.Api.ResponseMessage
    {
        [JsonProperty("topup_products")]
        public List<Member.Base.Api.Models.Serialize.TopupProduct.Index> TopupProducts { get; set; }
    }
}
