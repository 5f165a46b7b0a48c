/*
 * Represents a stored notification setting read from JSON, and derives from the Xamarin.Forms
 * BindableObject so views can bind to it. IsEnabled exposes the client flag as a plain bool and
 * raises a property-changed event only when the value actually changes. DisabledText and
 * IsAvailable hold view state that is kept out of JSON. Name turns the key into a localized label
 * by resolving Localization from the app container.
 */
using Newtonsoft.Json;
using Xamarin.Forms;

namespace Member.Base.Api.Models.Serialize.NotificationSetting
{
    public class Index : BindableObject
    {
        [JsonProperty("id")]
        public long? Id { get; set; }

        [JsonProperty("notification_settings_set_id")]
        public long? NotificationSettingsSetId { get; set; }

        [JsonProperty("key")]
        public string Key { get; set; }

        [JsonProperty("created_at")]
        public System.DateTime? CreatedAt { get; set; }

        [JsonProperty("updated_at")]
        public System.DateTime? UpdatedAt { get; set; }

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

        [JsonIgnore]
        public bool IsEnabled
        {
            get
            {
                // A null flag counts as enabled: only an explicit false turns the setting off.
                return ToClient != false;
            }
            set
            {
                // Comparing against the derived value means that assigning true leaves a null
                // ToClient untouched, and that no change event fires when nothing changes.
                if(IsEnabled != value)
                {
                    ToClient = value;
                    // Only IsEnabled is announced; bindings on ToClient itself get no notice,
                    // because its setter raises nothing.
                    OnPropertyChanged(nameof(IsEnabled));
                }
            }
        }

        [JsonIgnore]
        public string DisabledText { get; set; }

        /// <summary>
        /// Starts as true, so a freshly read setting counts as available until something sets it
        /// false.
        /// </summary>
        [JsonIgnore]
        public bool IsAvailable { get; set; } = true;

        [JsonIgnore]
        public string Name
        {
            get
            {
                // Only two keys have labels; any other key, including null, yields null, so
                // callers must handle a missing name.
                switch (Key)
                {
                case "global_notifications_enabled":
                    return App.Platform.Ioc.Resolver.Resolve<Localization>().Notifications.Email;
                case "global_notifications_by_pushes_enabled":
                    return App.Platform.Ioc.Resolver.Resolve<Localization>().Notifications.AppPush;
                default:
                    return null;
                }
            }
        }
    }
}
