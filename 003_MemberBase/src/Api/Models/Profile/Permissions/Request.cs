/*
 * Request that nests, under "user", an id and a "hashed_permissions" object whose "client" part
 * holds two lists of ids, giving the JSON shape
 * {"user":{"id":..,"hashed_permissions":{"client":{"email_redirection_for":[..],"book_for":[..]}}}}.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Profile.Permissions
{
    public class Request : Brasalia.Core.Api.RequestMessage
    {
        [JsonProperty("user")]
        public UserHash User { get; set; }

        public class UserHash
        {
            [JsonProperty("id")]
            public long Id { get; set; }

            [JsonProperty("hashed_permissions")]
            public HashedPermissionsHash HashedPermissions { get; set; }

            public class HashedPermissionsHash
            {
                [JsonProperty("client")]
                public ClientHash Client { get; set; }

                public class ClientHash
                {
                    /// <summary>
                    /// Both lists stay null unless assigned, and an empty list and a null one
                    /// serialize differently.
                    /// </summary>
                    [JsonProperty("email_redirection_for")]
                    public List<long> EmailRedirectionFor { get; set; }

                    [JsonProperty("book_for")]
                    public List<long> BookFor { get; set; }
                }
            }
        }
    }
}
