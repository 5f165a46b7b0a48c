/*
 * Response that returns the created identity under "identity", the same model type the identities
 * list response holds.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Identities.Create
{
    public class Response : Brasalia.Core.Api.ResponseMessage
    {
        [JsonProperty("identity")]
        public Brasalia.Core.Api.Models.Serialize.Identity.Model Identity { get; set; }
    }
}
