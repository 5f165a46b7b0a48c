using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Brasalia.Core.Api.Models.Locations.Index
{
    public class Response : ResponseMessage
    {
        #region Locations

        [JsonProperty(PropertyName = @"locations")]
        public List<Serialize.Location.Index> Locations { get; set; }

        #endregion
    }
}
