/*
 * Reply with the looked-up clubs as a list under "data".
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.ContentProviderClubs.Lookup
{
    public class Response : Brasalia.Core.Api.ResponseMessage
    {
        [JsonProperty("data")]
        public List<Brasalia.Core.Api.Models.Serialize.Club.Lookup> Data { get; set; }
    }
}
