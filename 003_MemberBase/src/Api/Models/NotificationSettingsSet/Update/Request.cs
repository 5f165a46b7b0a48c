/*
 * Request that sends a notification settings form under "notification_settings_set"; the update
 * response returns the same form type.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.NotificationSettingsSet.Update
{
    public class Request : Brasalia.Core.Api.RequestMessage
    {
        [JsonProperty("notification_settings_set")]
        public Member.Base.Api.Models.Serialize.NotificationSettingsSet.Form NotificationSettingsSet { get; set; }
    }
}
