using Newtonsoft.Json;
using SQLite;

namespace Brasalia.Core.Api.Models.Serialize.Location
{
    /// <summary>
    /// A club location; the "All Clubs" entry has Id -1.
    /// </summary>
    public class Index
    {
        #region Id

        [JsonProperty(PropertyName = @"id")]
        [PrimaryKey]
        public long Id { get; set; }

        #endregion

        #region Name

        [JsonProperty(PropertyName = @"name")]
        public string Name { get; set; }

        #endregion

        #region ShortCode

        [JsonProperty(PropertyName = @"short_code")]
        public string ShortCode { get; set; }

        #endregion

        #region RegionId

        [JsonProperty(PropertyName = @"region_id")]
        public long? RegionId { get; set; }

        #endregion

        #region RealId

        /// <summary>
        /// Id to send to the server: null for the "All Clubs" entry.
        /// </summary>
        [JsonIgnore]
        public long? RealId => Id > 0 ? Id : (long?)null;

        #endregion

        #region ParentId

        [JsonProperty(PropertyName = @"parent_id")]
        public long? ParentId { get; set; }

        #endregion

        #region Hidden

        [JsonProperty(PropertyName = @"hidden")]
        public bool Hidden { get; set; }

        #endregion

        #region DirectoryIsEnabled

        [JsonProperty(PropertyName = @"directory_is_enabled")]
        public bool DirectoryIsEnabled { get; set; }

        #endregion

        #region ParentName

        [JsonProperty(PropertyName = @"parent_name")]
        public string ParentName { get; set; }

        #endregion

        #region NameCode

        /// <summary>
        /// Name with the short code, for pickers: "Main Club (MC)".
        /// </summary>
        [JsonIgnore]
        public string NameCode => string.IsNullOrEmpty(ShortCode) ? Name : $"{Name} ({ShortCode})";

        #endregion
    }
}
