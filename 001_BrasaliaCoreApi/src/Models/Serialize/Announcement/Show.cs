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
    }
}
