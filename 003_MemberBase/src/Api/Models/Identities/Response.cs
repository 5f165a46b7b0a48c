/*
 * Response that maps the "identities" array to identity models, the same type the create response
 * returns singly.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Identities
{
    public class Response : Brasalia.Core.Api.ResponseMessage
    {
        [JsonProperty("identities")]
        public List<Brasalia.Core.Api.Models.Serialize.Identity.Model> Identities { get; set; }
    }
}
