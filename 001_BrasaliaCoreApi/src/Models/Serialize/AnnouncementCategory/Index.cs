using Newtonsoft.Json;
using SQLite;

namespace Brasalia.Core.Api.Models.Serialize.AnnouncementCategory
{
    /// <summary>
    /// A category of announcements; stored in SQLite table "AnnouncementCategory_Index" and read from JSON.
    /// </summary>
    [Table("AnnouncementCategory_Index")]
    public class Index
    {
        #region Id

        [JsonProperty(PropertyName = @"id")]
        public long Id { get; set; }

        /// <summary>
        /// Primary key mirrors Id, as for tags.
        /// </summary>
        [PrimaryKey]
        public long LocalSqliteId
        {
            get => Id;
            set => Id = value;
        }

        #endregion

        #region Title

        [JsonProperty(PropertyName = @"title")]
        public string Title { get; set; }

        #endregion

        #region Description

        [JsonProperty(PropertyName = @"description")]
        public string Description { get; set; }

        #endregion

        #region LogoUrl

        [JsonProperty(PropertyName = @"logo_url")]
        public string LogoUrl { get; set; }

        #endregion

        #region Starred

        [JsonProperty(PropertyName = @"starred")]
        public bool Starred { get; set; }

        #endregion
    }
}
