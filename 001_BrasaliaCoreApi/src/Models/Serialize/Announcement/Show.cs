using Newtonsoft.Json;
using SQLite;

namespace Brasalia.Core.Api.Models.Serialize.Announcement
{
    /// <summary>
    /// An announcement's full content; stored in SQLite table "Announcement_Show" so a document can be shown offline.
    /// </summary>
    [Table("Announcement_Show")]
    public class Show : Index
    {
        #region ContentUrl

        [JsonProperty(PropertyName = @"content_url")]
        public string ContentUrl { get; set; }

        #endregion

        #region ThumbnailUrl

        [JsonProperty(PropertyName = @"thumbnail_url")]
        public string ThumbnailUrl { get; set; }

        #endregion

        #region Starred

        [JsonProperty(PropertyName = @"starred")]
        public bool Starred { get; set; }

        #endregion
    }
}
