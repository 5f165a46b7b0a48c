/*
 * Holds the list read from "confirmations"; it is null, not empty, if the reply lacks that key.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Brasalia.Core.Api.Models.Confirmations.Index
{
    /// <summary>
    /// The member's pending confirmations.
    /// </summary>
    public class Response : ResponseMessage
    {
        #region Confirmations

        [JsonProperty(PropertyName = @"confirmations")]
        public List<Serialize.Confirmation.Index> Confirmations { get; set; }

        #endregion
    }
}
