using Newtonsoft.Json;
using System.Collections.Generic;

namespace Brasalia.Core.Api.Models.Serialize.Profile
{
    /// <summary>
    /// The signed-in user's profile (/users/profile).
    /// </summary>
    public class Form : ResponseMessage
    {
        #region Id

        [JsonProperty(PropertyName = @"id")]
        public long Id { get; set; }

        #endregion

        #region Locale

        [JsonProperty(PropertyName = @"locale")]
        public string Locale { get; set; }

        #endregion

        #region DefaultLocationId

        [JsonProperty(PropertyName = @"default_location_id")]
        public long? DefaultLocationId { get; set; }

        #endregion

        #region HomeLocationId

        [JsonProperty(PropertyName = @"home_location_id")]
        public long? HomeLocationId { get; set; }

        #endregion

        #region WalletEnabled

        [JsonProperty(PropertyName = @"wallet_enabled")]
        public bool WalletEnabled { get; set; }

        #endregion

        #region LinkedClients

        [JsonProperty(PropertyName = @"linked_clients")]
        public List<Client.Index> LinkedClients { get; set; }

        #endregion
    }
}
