/*
 * Request with the identity's id at top level and the new value and user id nested under
 * "identity"; both ids are non-nullable longs that default to 0 when unset.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Identities.Update
{
    public class Request : Brasalia.Core.Api.RequestMessage
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("identity")]
        public IdentityHash Identity { get; set; }

        public class IdentityHash
        {
            [JsonProperty("value")]
            public string Value { get; set; }

            [JsonProperty("user_id")]
            public long UserId { get; set; }
        }
    }
}
