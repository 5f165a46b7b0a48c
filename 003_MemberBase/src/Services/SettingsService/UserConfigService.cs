/*
 * Runs after sign-in and syncs the server-side configuration into runtime settings and
 * preferences. SyncAppSettings sets the auth token, stores it in RememberMe, then awaits four
 * requests one after another: club settings, product types, user profile and mobile app settings.
 * Only if all four succeed does it fill the Session, set the clock's time zone, build the bottom
 * tabs, save preferences, switch the language and subscribe the user. Otherwise it throws a
 * SyncSettingsException that lists each endpoint's error type. Every exception is wrapped in
 * another SyncSettingsException.
 */
using System.Linq;
using System.Threading.Tasks;

using Brasalia.Core.Api.Models.Sessions.Auth;
using App.Platform.Services.SettingsService;
using App.Platform.Api.Network;
using App.Platform.Services.PushNotificationService;
using App.Platform.Localization;
using App.Platform.Services.Navigation;
using App.Platform.Services.PreferenceService;
using App.Platform.Api.Controllers.Clubs;
using Member.Base.Api.Controllers.Shop.Products;
using App.Platform.Exceptions;
using App.Platform.Api.Controllers.Users;
using Brasalia.Core.Api;
using App.Platform.Forms;
using App.Platform.Ioc;
using App.Platform.Models.Settings;
using App.Platform.Utils;
using System;
using static System.TimeZoneInfo;
using Session = Brasalia.Core.Api.Session;

namespace Member.Base.Services.SettingsService
{
    public class UserConfigService : App.Platform.Services.SettingsService.UserConfigService
    {
        public UserConfigService(IRuntimeSettingsService runtimeSettings, App.Platform.Forms.Application application, IServiceClient serviceClient, IPushNotificationService pushNotification, ILocalization localization, INavigationService navigation, IBasePreferences basePreferences) : base(runtimeSettings, application, serviceClient, pushNotification, localization, navigation, basePreferences)
        {
        }

        protected override async Task SyncAppSettings(Response response)
        {
            try
            {
                ServiceClient.SetAuthToken("X-Brasalia-Token", response.Identity.BrasaliaToken);

                // Save the brasalia token
                RememberMe rememberMe = BasePreferences.RememberMe ?? new RememberMe();
                rememberMe.BrasaliaToken = response.Identity.BrasaliaToken;

                BasePreferences.RememberMe = rememberMe;

                // The status codes are checked only after all four calls finish, so every request
                // is made even if an earlier one failed.
                var settingsResponse = await new ClubsController().SettingsAsync();
                var productTypesResponse = await new ContentProviderProductTypesController().IndexAsync();
                var userProfileResponse = await new ProfileController().ShowAsync();
                var mobileApplicationsResponse = await new MobileApplicationsController().SettingsAsync();

                if (settingsResponse.IsSuccessStatusCode &&
                    productTypesResponse.IsSuccessStatusCode &&
                    userProfileResponse.IsSuccessStatusCode &&
                    mobileApplicationsResponse.IsSuccessStatusCode)
                {
                    // The initial app sync runs before any Session field below is assigned.
                    await Application.InitialAppSync();

                    Session session = RuntimeSettings.Session;
                    session.CurrentUser = response.User;
                    session.CurrentUserProfile = userProfileResponse.User;
                    session.CurrentClub = response.Club;
                    session.CurrentClubSettings = settingsResponse.Settings;
                    session.ProductTypes = productTypesResponse.ProductTypes;

                    RuntimeSettings.AppSettings = mobileApplicationsResponse;

                    // These run after CurrentUser and CurrentUserProfile are assigned, because
                    // both choose their Current entry from those values.
                    RuntimeSettings.UpdateCurrentLocation();
                    RuntimeSettings.UpdateLinkedClients();

                    // Uses the club's time zone id, or UTC when there is no club or no time zone.
                    // An unknown id makes FindSystemTimeZoneById throw, and the catch below wraps
                    // that.
                    Resolver.Resolve<Clock>().TimeZone = FindSystemTimeZoneById(RuntimeSettings.Session.CurrentClub?.TimeZone ?? Utc.Id);

                    Navigation.InitializeBottomTabs();

                    // Save to Preferences
                    BasePreferences.UserAuth = session.CurrentUser;
                    BasePreferences.ClubAuth = session.CurrentClub;
                    BasePreferences.ClubSettings = session.CurrentClubSettings;
                    // ToList throws if ProductTypes is null, which also ends in the catch below.
                    BasePreferences.ProductTypes = session.ProductTypes.ToList();
                    BasePreferences.UserLocale = session.CurrentUserProfile.Locale;
                    BasePreferences.UserProfile = session.CurrentUserProfile;
                    BasePreferences.AppSettings = mobileApplicationsResponse;
                    BasePreferences.ContentProviders = RuntimeSettings.ContentProviders;
                    bool offlinePermit = Application.CheckOfflinePermission();
                    BasePreferences.Save(AppPrefs.OFFLINE_ALLOWED, offlinePermit);

                    // Load new language
                    Localization.CurrentLanguageCode = session.CurrentUserProfile.Locale ?? session.CurrentClubSettings.Locale; // CurrentLanguage may be null

                    // Setup localization overrides
                    Application.SetupLocalizationOverrides();

                    // Subscription is the last step, so it happens only after everything above has
                    // succeeded.
                    SubscribeUser(response.User.Id);
                }
                else
                {
                    // The attachment has one line per endpoint with its ErrorType, so a failed
                    // request can be told apart from the ones that succeeded.
                    var exception = new SyncSettingsException("Server returned an error when syncing settings.")
                    {
                        Attachment = $"/clubs/settings - {settingsResponse.ErrorType}\n/shop/products/content_provider_product_types - {productTypesResponse.ErrorType}\n/users/profile - {userProfileResponse.ErrorType}\n/clubs/mobile_applications/settings - {mobileApplicationsResponse.ErrorType}\n"
                    };

                    throw exception;
                }
            }
            catch (System.Exception exception)
            {
                throw new SyncSettingsException("User settings could not be synchronized.", exception);
            }
        }
    }
}
