/*
 * Carries a notification settings set for submission. It nests the per-key setting forms under
 * notification_settings_attributes, and errors reported for the set come back in Errors.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Serialize.NotificationSettingsSet
{
    public class Form
    {
        [JsonProperty("id")]
        public long? Id { get; set; }

        [JsonProperty("club_id")]
        public long? ClubId { get; set; }

        [JsonProperty("user_id")]
        public long? UserId { get; set; }

        /// <summary>
        /// Each entry is a NotificationSetting.Form that holds the per-role flags for one key.
        /// </summary>
        [JsonProperty("notification_settings_attributes")]
        public List<Member.Base.Api.Models.Serialize.NotificationSetting.Form> NotificationSettingsAttributes { get; set; }

        [JsonProperty("errors")]
        public List<Brasalia.Core.Api.Models.Serialize.Error.Index> Errors { get; set; }
    }
}
