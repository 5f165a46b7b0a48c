/*
 * Response that returns a star form under the key star, the same type the request sends.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Stars.Touch
{
    public class Response : Brasalia.Core.Api.ResponseMessage
    {
        [JsonProperty("star")]
        public Member.Base.Api.Models.Serialize.Star.Form Star { get; set; }
    }
}
