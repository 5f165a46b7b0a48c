using Newtonsoft.Json;

namespace Brasalia.Core.Api.Models.Serialize.Identity
{
    /// <summary>
    /// Identity issued at sign-in; its token authorises every later request.
    /// </summary>
    public class Auth
    {
        #region Id

        [JsonProperty(PropertyName = @"id")]
        public long Id { get; set; }

        #endregion

        #region BrasaliaToken

        [JsonProperty(PropertyName = @"brasalia_token")]
        public string BrasaliaToken { get; set; }

        #endregion
    }
}
