/*
 * Wraps a single announcement, read from the announcement key as the core Show serialize model.
 */
using Newtonsoft.Json;


namespace Member.Base.Api.Models.Announcements.Show
{
    public class Response : Brasalia.Core.Api.ResponseMessage
    {
        [JsonProperty("announcement")]
        public Brasalia.Core.Api.Models.Serialize.Announcement.Show Announcement
        { get; set; }        
    }
}
