/*
 * Response listing money transactions under the key data, each as a PaymentTransaction Money
 * serialize model.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Transactions.Money
{
    public class Response : Brasalia.Core.Api.ResponseMessage
    {
        [JsonProperty("data")]
        public List<Member.Base.Api.Models.Serialize.PaymentTransaction.Money> Data { get; set; }
    }
}
