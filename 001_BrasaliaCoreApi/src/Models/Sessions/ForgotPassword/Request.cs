/*
 * Forgot-password body. It nests the email inside a user object, so the JSON is shaped as user,
 * then email.
 */
using Newtonsoft.Json;

namespace Brasalia.Core.Api.Models.Sessions.ForgotPassword
{
    public class Request : RequestMessage
    {
        public class UserHash
        {
            #region Email

            [JsonProperty(PropertyName = @"email")]
            public string Email { get; set; }

            #endregion
        }

        #region User

        [JsonProperty(PropertyName = @"user")]
        public UserHash User { get; set; }

        #endregion
    }
}
