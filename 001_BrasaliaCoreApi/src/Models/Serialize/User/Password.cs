/*
 * Carries a password change in both directions: the change-password request and the
 * change-password response each wrap it under user.
 */
using System.Collections.Generic;

using Brasalia.Core.Api.Models.Serialize.Error;

namespace Brasalia.Core.Api.Models.Serialize.User
{
    public class Password
    {
        #region CurrentPassword

        [Newtonsoft.Json.JsonProperty(PropertyName = @"current_password")]
        public string CurrentPassword { get; set; }

        #endregion

        #region NewPassword

        /// <summary>
        /// Sent under the key password, not new_password. Errors holds the error entries read back
        /// in the response.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = @"password")]
        public string NewPassword { get; set; }

        #endregion

        #region PasswordConfirmation

        [Newtonsoft.Json.JsonProperty(PropertyName = @"password_confirmation")]
        public string PasswordConfirmation { get; set; }

        #endregion

        #region Errors

        [Newtonsoft.Json.JsonProperty(PropertyName = @"errors")]
        public List<Models.Serialize.Error.Index> Errors { get; set; }

        #endregion
    }
}
