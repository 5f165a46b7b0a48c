/*
 * Request that nests a new identity's value and its type id under "identity"; the type id is a
 * non-nullable long, so it defaults to 0 when unset.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Identities.Create
{
    public class Request : Brasalia.Core.Api.RequestMessage
    {
        [JsonProperty("identity")]
        public IdentityHash Identity { get; set; }

        public class IdentityHash
        {
            [JsonProperty("value")]
            public string Value { get; set; }

            [JsonProperty("identities_type_id")]
            public long IdentitiesTypeId { get; set; }
        }
    }
}
