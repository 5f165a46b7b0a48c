/*
 * Describes one announcement both as a JSON reply item and as a row of the "Announcement_Index"
 * table, with its tags kept in a many-to-many relation through join rows. The server Id doubles as
 * the table key through LocalSqliteId, and Show extends this class with the content URL.
 */
using Newtonsoft.Json;
using SQLite;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Brasalia.Core.Api.Models.Serialize.Announcement
{
    /// <summary>
    /// An announcement of the club's on-demand media; stored in SQLite table "Announcement_Index" and read from JSON.
    /// </summary>
    [Table("Announcement_Index")]
    public class Index
    {
        #region Id

        /// <summary>
        /// Id is also a column of its own, so a row stores the server id twice: once here and once
        /// as the key.
        /// </summary>
        [JsonProperty(PropertyName = @"id")]
        public long Id { get; set; }

        /// <summary>
        /// Primary key mirrors Id, as for tags.
        /// </summary>
        [PrimaryKey]
        public long LocalSqliteId
        {
            // Reads and writes go straight to Id, so a row loaded from SQLite gets its Id back,
            // and saving two announcements with the same Id targets the same key.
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

        #region SubTitle

        [JsonProperty(PropertyName = @"sub_title")]
        public string SubTitle { get; set; }

        #endregion

        #region Kind

        /// <summary>
        /// KindEnum has no None member, so a reply without "kind" leaves Kind at its zero value,
        /// Video.
        /// </summary>
        [JsonProperty(PropertyName = @"kind")]
        public KindEnum Kind { get; set; }

        #endregion

        #region Timestamp

        /// <summary>
        /// A reply without "timestamp" leaves DateTime.MinValue.
        /// </summary>
        [JsonProperty(PropertyName = @"timestamp")]
        public DateTime Timestamp { get; set; }

        #endregion

        #region KindEnum

        public enum KindEnum
        {
            [EnumMember(Value = "video")]
            Video,
            [EnumMember(Value = "image")]
            Image,
            [EnumMember(Value = "web")]
            Web,
            [EnumMember(Value = "document")]
            Document,
        }

        #endregion

        #region Name

        [JsonProperty(PropertyName = @"name")]
        public string Name { get; set; }

        #endregion

        #region Tags

        /// <summary>
        /// The other side of the tags' many-to-many, through the same join rows.
        /// </summary>
        [JsonProperty(PropertyName = @"tags")]
        [SQLiteNetExtensions.Attributes.ManyToMany(typeof(Tag.TagAnnouncementJoin))]
        public List<Tag.Index> Tags { get; set; }

        #endregion

        #region ThumbnailUrl

        [JsonProperty(PropertyName = @"thumbnail_url")]
        public string ThumbnailUrl { get; set; }

        #endregion

        #region Starred

        /// <summary>
        /// Starred is false when the key is absent.
        /// </summary>
        [JsonProperty(PropertyName = @"starred")]
        public bool Starred { get; set; }

        #endregion

        #region SourceUrl

        [JsonProperty(PropertyName = @"source_url")]
        public string SourceUrl { get; set; }

        #endregion

        #region AnnouncementImageUrl

        [JsonProperty(PropertyName = @"announcement_image_url")]
        public string AnnouncementImageUrl { get; set; }

        #endregion
    }
}
