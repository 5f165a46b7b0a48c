/*
 * Maps a tag both from JSON and into a local SQLite store: Index is the tag row, and two join
 * tables link tags many-to-many to announcement categories and to announcements.
 * SQLiteNetExtensions reads the ManyToMany attributes to fill and write those lists through the
 * join rows, while the tag category is kept only in memory.
 */
using System.Collections.Generic;

using Brasalia.Core.Api.Models.Serialize.AnnouncementCategory;

using Newtonsoft.Json;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace Brasalia.Core.Api.Models.Serialize.Tag
{
    [Table("Tag_Index")]
    public class Index
    {
        [JsonProperty(PropertyName = @"id")]
        public long Id { get; set; }

        /// <summary>
        /// The primary key reuses the server id: both properties read and write the same value, so
        /// the stored key always equals Id.
        /// </summary>
        [PrimaryKey]
        public long LocalSqliteId
        {
            get => Id;
            set => Id = value;
        }

        [JsonProperty(PropertyName = @"tag_image_url")]
        public string TagImageUrl { get; set; }

        #region Name

        [JsonProperty(PropertyName = @"name")]
        public string Name { get; set; }

        #endregion

        #region Description

        [JsonProperty(PropertyName = @"description")]
        public string Description { get; set; }

        #endregion

        #region TagCategory

        /// <summary>
        /// Ignored by SQLite, so it is filled during JSON deserialization but is never written to
        /// or read back from the table.
        /// </summary>
        [Ignore]
        [JsonProperty(PropertyName = @"tag_category")]
        public TagCategory.Index TagCategory { get; set; }

        #endregion

        #region AnnouncementCategories

        /// <summary>
        /// CascadeOperation.All lets the extension's recursive operations act on these related rows
        /// together with the tag, through the join table.
        /// </summary>
        [ManyToMany(typeof(TagAnnouncementCategoryJoin), CascadeOperations = CascadeOperation.All)]
        public List<AnnouncementCategory.Index> AnnouncementCategories { get; set; }

        #endregion

        #region Announcement

        [ManyToMany(typeof(TagAnnouncementJoin), CascadeOperations = CascadeOperation.All)]
        public List<Announcement.Index> Announcements { get; set; }

        #endregion
    }

    [Table("Tag_AnnouncementCategoryJoin")]
    public class TagAnnouncementCategoryJoin
    {
        [ForeignKey(typeof(Serialize.AnnouncementCategory.Index))]
        public long AnnouncementCategoryId { get; set; }

        [ForeignKey(typeof(Index))]
        public long TagId { get; set; }
    }

    [Table("Tag_AnnouncementJoin")]
    public class TagAnnouncementJoin
    {
        [ForeignKey(typeof(Serialize.Announcement.Index))]
        public long AnnouncementId { get; set; }

        [ForeignKey(typeof(Index))]
        public long TagId { get; set; }
    }
}
