/*
 * Builds the sign-in body: an optional club id plus whichever credential fields the caller fills,
 * with each nested group serialized as an object under its own key.
 */
using System.Collections.Generic;

namespace Brasalia.Core.Api.Models.Sessions.Auth
{
    /// <summary>
    /// Sign-in body; the token, dll, weltenex, ffuk and email/password groups are alternative credential
    /// shapes.
    /// </summary>
    public class Request : RequestMessage
    {
        [Newtonsoft.Json.JsonProperty(PropertyName = @"brasalia_token")]
        public string BrasaliaToken { get; set; }

        /// <summary>
        /// This is nullable, so a request can leave the club unset; whether null keys are written
        /// depends on the serializer settings in use.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = @"club_id")]
        public long? ClubId { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = @"dll")]
        public DllHash Dll { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = @"weltenex")]
        public WeltenexHash Weltenex { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = @"ffuk")]
        public FfukHash Ffuk { get; set; }

        /// <summary>
        /// Groups a code, a token and a redirect url under the dll key.
        /// </summary>
        public class DllHash
        {
            [Newtonsoft.Json.JsonProperty(PropertyName = @"code")]
            public string Code { get; set; }

            [Newtonsoft.Json.JsonProperty(PropertyName = @"token")]
            public string Token { get; set; }

            [Newtonsoft.Json.JsonProperty(PropertyName = @"redirect_url")]
            public string RedirectUrl { get; set; }
        }

        /// <summary>
        /// Single token sent under "weltenex".
        /// </summary>
        public class WeltenexHash
        {
            [Newtonsoft.Json.JsonProperty(PropertyName = @"token")]
            public string Token { get; set; }
        }

        /// <summary>
        /// Carries an identifier, email and password under ffuk. These keys sit inside that object,
        /// so they do not clash with the top-level email and password.
        /// </summary>
        public class FfukHash
        {
            [Newtonsoft.Json.JsonProperty(PropertyName = @"identifier")]
            public string Identifier { get; set; }

            [Newtonsoft.Json.JsonProperty(PropertyName = @"email")]
            public string Email { get; set; }

            [Newtonsoft.Json.JsonProperty(PropertyName = @"password")]
            public string Password { get; set; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = @"email")]
        public string Email { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = @"password")]
        public string Password { get; set; }

        /// <summary>
        /// Sent as a plain list of strings; an unset list stays null.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = @"roles")]
        public List<string> Roles { get; set; }
    }
}
