/*
 * One content-provider club entry: id, name, image and a separate title.
 */
using Newtonsoft.Json;

namespace Brasalia.Core.Api.Models.Serialize.Club
{
    /// <summary>
    /// One club of the content-provider list.
    /// </summary>
    public class Lookup
    {
        #region Id

        [JsonProperty(PropertyName = @"id")]
        public long Id { get; set; }

        #endregion

        #region Name

        /// <summary>
        /// Name and Title are read from different keys and are not tied together in this class.
        /// </summary>
        [JsonProperty(PropertyName = @"name")]
        public string Name { get; set; }

        #endregion

        #region ImageUrl

        [JsonProperty(PropertyName = @"image_url")]
        public string ImageUrl { get; set; }

        #endregion

        #region Title

        [JsonProperty(PropertyName = @"title")]
        public string Title { get; set; }

        #endregion
    }
}
