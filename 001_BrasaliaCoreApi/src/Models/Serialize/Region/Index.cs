/*
 * Deserialized region record with an id, name and disabled flag; Locations.CurrentRegion finds one
 * by matching Id to the current location's RegionId.
 */
namespace Brasalia.Core.Api.Models.Serialize.Region
{
    public class Index
    {
        #region Id

        [Newtonsoft.Json.JsonProperty(PropertyName = @"id")]
        public long Id { get; set; }

        #endregion

        #region Name

        [Newtonsoft.Json.JsonProperty(PropertyName = @"name")]
        public string Name { get; set; }

        #endregion

        #region Disabled

        [Newtonsoft.Json.JsonProperty(PropertyName = @"disabled")]
        public bool Disabled { get; set; }

        #endregion
    }
}
