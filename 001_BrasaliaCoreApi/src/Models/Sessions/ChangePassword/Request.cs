/*
 * Change-password body; the Password record is sent under the key user.
 */
using Brasalia.Core.Api.Models.Serialize.User;

namespace Brasalia.Core.Api.Models.Sessions.ChangePassword
{
    public class Request : RequestMessage
    {
        #region User

        [Newtonsoft.Json.JsonProperty(PropertyName = @"user")]
        public Models.Serialize.User.Password User { get; set; }

        #endregion
    }
}
