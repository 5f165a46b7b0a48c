/*
 * Wraps the club settings object returned under the JSON key "settings".
 */
using Newtonsoft.Json;

namespace Brasalia.Core.Api.Models.Clubs.Settings
{
    /// <summary>
    /// The club's settings.
    /// </summary>
    public class Response : ResponseMessage
    {
        #region Settings

        /// <summary>
        /// Its type is itself a ResponseMessage.
        /// </summary>
        [JsonProperty(PropertyName = @"settings")]
        public Serialize.Club.Settings Settings { get; set; }

        #endregion
    }
}
