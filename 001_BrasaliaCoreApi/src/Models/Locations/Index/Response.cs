/*
 * Holds the locations read from "locations"; null, not empty, when the key is missing.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Brasalia.Core.Api.Models.Locations.Index
{
    /// <summary>
    /// The club's locations.
    /// </summary>
    public class Response : ResponseMessage
    {
        #region Locations

        [JsonProperty(PropertyName = @"locations")]
        public List<Serialize.Location.Index> Locations { get; set; }

        #endregion
    }
}
