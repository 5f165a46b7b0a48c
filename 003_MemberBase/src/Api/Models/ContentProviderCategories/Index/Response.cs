/*
 * Reply listing content provider categories under the "data" key.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.ContentProviderCategories.Index
{
    public class Response : Brasalia.Core.Api.ResponseMessage
    {
        [JsonProperty("data")]
        public List<Brasalia.Core.Api.Models.Serialize.ContentProviderCategory.Index> Data { get; set; }
    }
}
