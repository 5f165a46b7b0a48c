/*
 * Version-check reply with a version string and a url, both read as plain text with no parsing.
 */
using Newtonsoft.Json;

namespace Brasalia.Core.Api.Models.Versions.Check
{
    public class Response : ResponseMessage
    {
        #region Version

        [JsonProperty(PropertyName = @"version")]
        public string Version { get; set; }

        #endregion

        #region Url

        [JsonProperty(PropertyName = @"url")]
        public string Url { get; set; }

        #endregion
    }
}
