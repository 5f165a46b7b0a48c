using Newtonsoft.Json;

namespace Brasalia.Core.Api.Fields
{
    /// <summary>
    /// A country of the lookup list, as addresses and profiles refer to it by Id.
    /// </summary>
    public class Country
    {
        #region Id

        [JsonProperty(PropertyName = @"id")]
        public long Id { get; set; }

        #endregion

        #region Name

        [JsonProperty(PropertyName = @"name")]
        public string Name { get; set; }

        #endregion
    }
}
