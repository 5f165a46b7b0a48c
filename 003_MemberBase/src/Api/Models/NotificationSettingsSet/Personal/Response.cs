/*
 * Response holding a notification settings set under "notification_settings_set", typed as the
 * index model rather than the form model the update uses.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.NotificationSettingsSet.Personal
{
    public class Response : Brasalia.Core.Api.ResponseMessage
    {
        [JsonProperty("notification_settings_set")]
        public Member.Base.Api.Models.Serialize.NotificationSettingsSet.Index NotificationSettingsSet { get; set; }
    }
}
