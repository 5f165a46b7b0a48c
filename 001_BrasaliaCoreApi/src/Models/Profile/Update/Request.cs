using Newtonsoft.Json;

namespace Brasalia.Core.Api.Models.Profile.Update
{
    /// <summary>
    /// The member's profile with the changed fields.
    /// </summary>
    public class Request : RequestMessage
    {
        #region User

        [JsonProperty(PropertyName = @"user")]
        public Serialize.Profile.Form User { get; set; }

        #endregion
    }
}
