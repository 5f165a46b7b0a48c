/*
 * Sends one confirmation's id and type, nested under the key "confirmation", to accept it.
 */
using Newtonsoft.Json;

namespace Brasalia.Core.Api.Models.Confirmations.Confirm
{
    /// <summary>
    /// Accepts one confirmation.
    /// </summary>
    public class Request : RequestMessage
    {
        #region Confirmation

        [JsonProperty(PropertyName = @"confirmation")]
        public ConfirmationHash Confirmation { get; set; }

        public class ConfirmationHash
        {
            [JsonProperty(PropertyName = @"id")]
            public long Id { get; set; }

            /// <summary>
            /// Left unset, Type is None, the enum's zero value, which has no EnumMember string.
            /// </summary>
            [JsonProperty(PropertyName = @"type")]
            public Serialize.Confirmation.TypeEnum Type { get; set; }
        }

        #endregion
    }
}
