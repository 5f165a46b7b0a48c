/*
 * Holds the club returned with the session: id, name, image and time zone string.
 */
using Newtonsoft.Json;

namespace Brasalia.Core.Api.Models.Serialize.Club
{
    /// <summary>
    /// Club the signed-in user belongs to, as returned with the session.
    /// </summary>
    public class Auth
    {
        #region Id

        [JsonProperty(PropertyName = @"id")]
        public long Id { get; set; }

        #endregion

        #region Name

        [JsonProperty(PropertyName = @"name")]
        public string Name { get; set; }

        #endregion

        #region ImageUrl

        [JsonProperty(PropertyName = @"image_url")]
        public string ImageUrl { get; set; }

        #endregion

        #region TimeZone

        /// <summary>
        /// TimeZone is kept as the raw string from the reply; nothing here parses or checks it.
        /// </summary>
        [JsonProperty(PropertyName = @"time_zone")]
        public string TimeZone { get; set; }

        #endregion
    }
}
