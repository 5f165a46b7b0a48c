/*
 * Sign-in reply holding the user, club and identity records, a list of users and an exception
 * text, all read from JSON. The status fields inherited from ResponseMessage carry JsonIgnore, so
 * they are set by the caller and not read from the body.
 */
using System.Collections.Generic;

using Brasalia.Core.Api.Models.Serialize.Club;
using Brasalia.Core.Api.Models.Serialize.Identity;
using Brasalia.Core.Api.Models.Serialize.User;

namespace Brasalia.Core.Api.Models.Sessions.Auth
{
    public class Response : ResponseMessage
    {
        #region User

        [Newtonsoft.Json.JsonProperty(PropertyName = @"user")]
        public Serialize.User.Auth User { get; set; }

        #endregion

        #region Club

        [Newtonsoft.Json.JsonProperty(PropertyName = @"club")]
        public Models.Serialize.Club.Auth Club { get; set; }

        #endregion

        #region Identity

        [Newtonsoft.Json.JsonProperty(PropertyName = @"identity")]
        public Serialize.Identity.Auth Identity { get; set; }

        #endregion

        #region Users

        /// <summary>
        /// Kept apart from User, so one reply can carry a single user and also a list of users.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = @"users")]
        public List<Models.Serialize.User.Auth> Users { get; set; }

        #endregion

        #region Exception

        [Newtonsoft.Json.JsonProperty(PropertyName = @"exception")]
        public string Exception { get; set; }

        #endregion
    }
}
