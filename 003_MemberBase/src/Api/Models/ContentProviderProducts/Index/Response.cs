/*
 * Response whose "content_provider_products" JSON array Newtonsoft maps into a list of shop
 * product items; if the key is absent, the list stays null.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.ContentProviderProducts.Index
{
    public class Response : Brasalia.Core.Api.ResponseMessage
    {
        [JsonProperty("content_provider_products")]
        public List<Member.Base.Api.Models.Serialize.ContentProviderProduct.Index> ContentProviderProducts { get; set; }
    }
}
