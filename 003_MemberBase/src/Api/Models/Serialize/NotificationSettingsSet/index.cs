/*
 * Maps a stored notification settings set from JSON: owner ids, timestamps, the lead client's name
 * and global flag, and the list of settings that views bind through NotificationSetting.Index.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Serialize.NotificationSettingsSet
{
    public class Index
    {
        [JsonProperty("id")]
        public long? Id { get; set; }

        [JsonProperty("club_id")]
        public long? ClubId { get; set; }

        [JsonProperty("user_id")]
        public long? UserId { get; set; }

        [JsonProperty("created_at")]
        public DateTime? CreatedAt { get; set; }

        [JsonProperty("updated_at")]
        public DateTime? UpdatedAt { get; set; }

        [JsonProperty("lead_client_name")]
        public string LeadClientName { get; set; }

        /// <summary>
        /// Nullable, so an absent value stays distinct from a lead client who turned notifications
        /// off.
        /// </summary>
        [JsonProperty("global_notifications_enabled_by_lead_client")]
        public bool? GlobalNotificationsEnabledByLeadClient { get; set; }

        [JsonProperty("notification_settings")]
        public List<Member.Base.Api.Models.Serialize.NotificationSetting.Index> NotificationSettings { get; set; }

    }

}
