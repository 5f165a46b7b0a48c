/*
 * Holds the signed-in member's profile from "user", the same Form type that the update request
 * sends.
 */
using Newtonsoft.Json;

namespace Brasalia.Core.Api.Models.Profile.Show
{
    /// <summary>
    /// The signed-in member's profile.
    /// </summary>
    public class Response : ResponseMessage
    {
        #region User

        [JsonProperty(PropertyName = @"user")]
        public Serialize.Profile.Form User { get; set; }

        #endregion
    }
}
