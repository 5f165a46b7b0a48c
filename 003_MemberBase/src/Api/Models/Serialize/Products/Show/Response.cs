/*
 * Reply to showing one product. It carries the top-up product under topup_product, alongside the
 * fields of the shared response message.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Serialize.Products.Show
{
    public class Response : Brasalia.Core.Api.ResponseMessage
    {
        [JsonProperty("topup_product")]
        public Member.Base.Api.Models.Serialize.TopupProduct.Index TopupProduct { get; set; }
    }
}
