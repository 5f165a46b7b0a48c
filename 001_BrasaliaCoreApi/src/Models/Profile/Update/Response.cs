using Newtonsoft.Json;

namespace Brasalia.Core.Api.Models.Profile.Update
{
    /// <summary>
    /// The saved profile, or the fields the server refused.
    /// </summary>
    public class Response : ResponseMessage
    {
        #region User

        [JsonProperty(PropertyName = @"user")]
        public Serialize.Profile.Form User { get; set; }

        #endregion
    }
}
