/*
 * Request that sends one star form under the JSON key star to the star touch call.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Stars.Touch
{
    public class Request : Brasalia.Core.Api.RequestMessage
    {
        [JsonProperty("star")]
        public Member.Base.Api.Models.Serialize.Star.Form Star { get; set; }
    }
}
