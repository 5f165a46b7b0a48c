/*
 * Body naming the user id to switch to, sent as user_id.
 */
using Newtonsoft.Json;

namespace Brasalia.Core.Api.Models.Sessions.SwitchAccount
{
    public class Request : RequestMessage
    {
        #region UserId

        [JsonProperty(PropertyName = @"user_id")]
        public long UserId { get; set; }

        #endregion
    }
}
