/*
 * Describes a wallet as listed in the user's wallets reply. It carries both Amount, a plain whole
 * number, and WalletBalance, a Money value. ExpiresAt is nullable, so an absent expiry stays null.
 * Disabled is read straight from the server's field.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Serialize.Wallet
{
    /// <summary>
    /// The member's wallet and its balance.
    /// </summary>
    public class Index
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("amount")]
        public long Amount { get; set; }

        [JsonProperty("wallet_balance")]
        public Brasalia.Core.Api.Fields.Money WalletBalance { get; set; }

        [JsonProperty("expires_at")]
        public DateTime? ExpiresAt { get; set; }

        [JsonProperty("disabled")]
        public bool Disabled { get; set; }
    }
}
