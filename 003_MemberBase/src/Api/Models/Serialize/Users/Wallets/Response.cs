/*
 * Reply listing the user's wallets, each one a Wallet.Index carrying its balance.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Serialize.Users.Wallets
{
    public class Response : Brasalia.Core.Api.ResponseMessage
    {
        [JsonProperty("wallets")]
        public List<Wallet.Index> Wallets { get; set; }
    }
}
