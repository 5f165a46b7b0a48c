/*
 * Request that redeems a promocode by itself, sending only the code without any purchase lines.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Serialize.Users.Promocodes.Redeem
{
    public class Request : Brasalia.Core.Api.RequestMessage
    {
        [JsonProperty("promocode")]
        public string Promocode { get; set; }
    }
}
