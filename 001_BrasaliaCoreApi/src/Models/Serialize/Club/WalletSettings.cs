using Newtonsoft.Json;

namespace Brasalia.Core.Api.Models.Serialize.Club
{
    /// <summary>
    /// Whether the club runs wallets, and the name it gives them.
    /// </summary>
    public class WalletSettings
    {
        #region WalletEnabled

        [JsonProperty(PropertyName = @"wallet_enabled")]
        public bool WalletEnabled { get; set; }

        #endregion

        #region WalletName

        [JsonProperty(PropertyName = @"wallet_name")]
        public string WalletName { get; set; }

        #endregion
    }
}
