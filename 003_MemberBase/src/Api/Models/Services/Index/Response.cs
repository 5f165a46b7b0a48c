/*
 * Reply listing services as list models, each with an id, titles, duration and group size.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Services.Index
{
    public class Response : Brasalia.Core.Api.ResponseMessage
    {
        [JsonProperty("services")]
        public List<Member.Base.Api.Models.Serialize.Service.Index> Services { get; set; }
    }
}
