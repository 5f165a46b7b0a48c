/*
 * Request carrying only a nullable "client_id", so it can be left without a value.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Occurrences.Leave
{
    public class Request : Brasalia.Core.Api.RequestMessage
    {
        [JsonProperty("client_id")]
        public long? ClientId { get; set; }
    }
}
