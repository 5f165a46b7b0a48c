/*
 * Change-password reply; the same Password record is read back under user, including any errors
 * list.
 */
using Brasalia.Core.Api.Models.Serialize.User;

namespace Brasalia.Core.Api.Models.Sessions.ChangePassword
{
    public class Response : ResponseMessage
    {
        #region User

        [Newtonsoft.Json.JsonProperty(PropertyName = @"user")]
        public Models.Serialize.User.Password User { get; set; }

        #endregion
    }
}
