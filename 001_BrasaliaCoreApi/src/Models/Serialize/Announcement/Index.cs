using Newtonsoft.Json;
using SQLite;

namespace Brasalia.Core.Api.Models.Serialize.Announcement
{
    /// <summary>
    /// An announcement of the club's on-demand media; stored in SQLite table "Announcement_Index" and read from JSON.
    /// </summary>
    [Table("Announcement_Index")]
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
    }
}
