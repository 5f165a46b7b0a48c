/*
 * Reply naming the available product types as an array of the same TypeEnum that filters category
 * requests.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.ContentProviderProductTypes.Index
{
    public class Response : Brasalia.Core.Api.ResponseMessage
    {
        [JsonProperty("product_types")]
        public Brasalia.Core.Api.Models.Serialize.ContentProviderCategory.TypeEnum[] ProductTypes { get; set; }
    }
}
