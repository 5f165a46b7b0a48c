/*
 * Registers this service as the IBasePreferences provider. On log out it deletes a fixed list of
 * stored preference keys, some written as literal names and some taken from AppPrefs constants.
 */
using App.Platform.Ioc;
using App.Platform.Services.PreferenceService;
using Newtonsoft.Json;

namespace Member.Base.Services
{
    [Provides(typeof(IBasePreferences))]
    public class BasePreferencesService : PreferencesService
    {
        /// <summary>
        /// Overrides the base log-out without calling it, so this method removes only the keys
        /// listed below.
        /// </summary>
        public override void LogOut()
        {
            // This key uses RemoveSecure, while every other key here uses plain Remove.
            RemoveSecure("remember_me");
            Remove("user_locale");
            Remove("commitments_and_tutorials_shown");
            Remove("user_auth");
            Remove("club_auth");
            Remove("club_settings");
            Remove("product_types");
            Remove("app_settings");
            Remove("content_providers");
            Remove("stopwatch_countdown");
            Remove("rate_me_settings");
            Remove("user_profile");
            Remove(AppPrefs.LAST_PUSH_NOTIFICATION);
            Remove(AppPrefs.OFFLINE_ALLOWED);
            Remove(AppPrefs.MOBILE_IDENTITY_TYPE);
            Remove(AppPrefs.DEVICE_IDENTITY);
            Remove("service_colors");
            Remove("locations");
            Remove("linked_clients");
            Remove("workout_settings");
            Remove("commitments_and_tutorials_shown");
        }
    }
}
