/*
 * Sign-up request that nests the new user's name, email and home location under the user key.
 * HomeLocationId is nullable, so it can be left out.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Sessions.SignUp
{
    public class Request : Brasalia.Core.Api.RequestMessage
    {
        [JsonProperty("user")]
        public UserHash User { get; set; }

        public class UserHash
        {
            [JsonProperty("name")]
            public string Name { get; set; }

            [JsonProperty("email")]
            public string Email { get; set; }

            [JsonProperty("home_location_id")]
            public long? HomeLocationId { get; set; }
        }
    }
}
