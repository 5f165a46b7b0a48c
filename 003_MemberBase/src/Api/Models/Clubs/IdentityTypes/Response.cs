/*
 * Reply listing the identity types a club accepts, read from the "identity_types" array.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Clubs.IdentityTypes
{
    public class Response : Brasalia.Core.Api.ResponseMessage
    {
        [JsonProperty("identity_types")]
        public List<Brasalia.Core.Api.Models.Serialize.IdentitiesType.Model> IdentityTypes { get; set; }
    }
}
