/*
 * Deserialized service category read from snake_case JSON keys; ServiceCategories holds a list of
 * these and the chosen one. Missing keys leave the strings null and Id at 0.
 */
namespace Brasalia.Core.Api.Models.Serialize.ServiceCategory
{
    public class Index
    {
        #region Id

        [Newtonsoft.Json.JsonProperty(PropertyName = @"id")]
        public long Id { get; set; }

        #endregion

        #region Name

        [Newtonsoft.Json.JsonProperty(PropertyName = @"name")]
        public string Name { get; set; }

        #endregion

        #region NameInMemberApp

        /// <summary>
        /// This name is read from its own key, separate from name, and neither value falls back to
        /// the other.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = @"name_in_member_app")]
        public string NameInMemberApp { get; set; }

        #endregion

        #region Description

        [Newtonsoft.Json.JsonProperty(PropertyName = @"description")]
        public string Description { get; set; }

        #endregion

        #region LogoUrl

        [Newtonsoft.Json.JsonProperty(PropertyName = @"logo_url")]
        public string LogoUrl { get; set; }

        #endregion

        #region VideoUrl

        [Newtonsoft.Json.JsonProperty(PropertyName = @"video_url")]
        public string VideoUrl { get; set; }

        #endregion
    }
}
