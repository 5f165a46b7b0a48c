/*
 * Carries one notification setting for submission: a Key that names the setting, plus one nullable
 * flag per recipient role, each mapped to a to_-prefixed JSON key. Because the flags are nullable,
 * a form can leave a role unset instead of sending false. NotificationSettingsSet.Form nests a
 * list of these under notification_settings_attributes, and errors reported for the setting come
 * back in Errors.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Serialize.NotificationSetting
{
    public class Form
    {
        [JsonProperty("id")]
        public long? Id { get; set; }

        [JsonProperty("notification_settings_set_id")]
        public long? NotificationSettingsSetId { get; set; }

        [JsonProperty("key")]
        public string Key { get; set; }

        /// <summary>
        /// ToClient is the flag that the Index counterpart's IsEnabled reads and writes.
        /// </summary>
        [JsonProperty("to_client")]
        public bool? ToClient { get; set; }

        [JsonProperty("to_trainer")]
        public bool? ToTrainer { get; set; }

        [JsonProperty("to_manager")]
        public bool? ToManager { get; set; }

        [JsonProperty("to_front_house_manager")]
        public bool? ToFrontHouseManager { get; set; }

        [JsonProperty("to_system")]
        public bool? ToSystem { get; set; }

        [JsonProperty("to_administrator")]
        public bool? ToAdministrator { get; set; }

        [JsonProperty("to_self_employed")]
        public bool? ToSelfEmployed { get; set; }

        [JsonProperty("to_independent_trainer")]
        public bool? ToIndependentTrainer { get; set; }

        [JsonProperty("to_sjd_accountant")]
        public bool? ToSjdAccountant { get; set; }

        [JsonProperty("to_content_provider")]
        public bool? ToContentProvider { get; set; }

        [JsonProperty("to_accountant")]
        public bool? ToAccountant { get; set; }

        [JsonProperty("to_content_user")]
        public bool? ToContentUser { get; set; }

        [JsonProperty("to_pt_manager")]
        public bool? ToPtManager { get; set; }

        [JsonProperty("errors")]
        public List<Brasalia.Core.Api.Models.Serialize.Error.Index> Errors { get; set; }
    }
}
