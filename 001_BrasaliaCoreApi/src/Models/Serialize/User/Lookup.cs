/*
 * Minimal user entry with an id, title, description and image url, read from snake_case keys;
 * missing strings stay null and Id stays 0.
 */
namespace Brasalia.Core.Api.Models.Serialize.User

{
    public class Lookup
    {
        #region Id

        [Newtonsoft.Json.JsonProperty(PropertyName = @"id")]
        public long Id { get; set; }

        #endregion

        #region Title

        [Newtonsoft.Json.JsonProperty(PropertyName = @"title")]
        public string Title { get; set; }

        #endregion

        #region Description

        [Newtonsoft.Json.JsonProperty(PropertyName = @"description")]
        public string Description { get; set; }

        #endregion

        #region ImageUrl

        [Newtonsoft.Json.JsonProperty(PropertyName = @"image_url")]
        public string ImageUrl { get; set; }

        #endregion
    }
}
