/*
 * Runs the signed-in session's lifecycle: restoring a saved login at startup, confirming it with
 * the server, finishing a fresh login, and logging out. TryAutologin copies stored preferences
 * into runtime settings and sets the clock's time zone and the language. It then calls
 * ProceedBackgroundLogin, which sends a switch-account request and passes a successful response to
 * the overridable SyncAppSettings. Any failure on that path ends in LogOut, which unsubscribes the
 * user and runs CleanAccountAsync to end the server session and clear preferences, runtime
 * settings, the service client, local tables and cached files.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using App.Platform.Api.Controllers;
using App.Platform.Api.Controllers.Stats;
using App.Platform.Api.Network;
using App.Platform.Exceptions;
using App.Platform.Forms;
using App.Platform.Ioc;
using App.Platform.Localization;
using App.Platform.Providers;
using App.Platform.Services.DatabaseService;
using App.Platform.Services.Navigation;
using App.Platform.Services.PreferenceService;
using App.Platform.Services.PushNotificationService;
using App.Platform.Utils;
using Brasalia.Core.Api.Models.Sessions.Auth;
using Brasalia.Core.Api.Models.Sessions.SwitchAccount;
using Xamarin.Essentials;
using Request = Brasalia.Core.Api.Models.Sessions.SwitchAccount.Request;

namespace App.Platform.Services.SettingsService
{
    public class UserConfigService : IUserConfigService
    {
        protected readonly IPushNotificationService PushNotification;
        protected readonly ILocalization Localization;
        protected readonly IServiceClient ServiceClient;
        protected readonly IRuntimeSettingsService RuntimeSettings;
        protected readonly Application Application;
        protected readonly INavigationService Navigation;
        protected readonly IBasePreferences BasePreferences;

        public UserConfigService(IRuntimeSettingsService runtimeSettings,
                            Application application,
                            IServiceClient serviceClient,
                            IPushNotificationService pushNotification,
                            ILocalization localization,
                            INavigationService navigation,
                            IBasePreferences basePreferences)
        {
            RuntimeSettings = runtimeSettings;
            ServiceClient = serviceClient;
            PushNotification = pushNotification;
            Localization = localization;
            Navigation = navigation;
            BasePreferences = basePreferences;
            Application = application;
        }

        public async Task<bool> TryAutologin()
        {
            bool autoLogged = false;
            BaseException logoutException = null;

            // Gives up only when both are missing; if just one is stored, the steps below
            // dereference the missing one, and the resulting exception leads to LogOut.
            if (BasePreferences.RememberMe == null && BasePreferences.UserAuth == null)
            {
                return false;
            }

            try
            {
                // Set before ProceedBackgroundLogin so the switch-account request is sent with the
                // saved token.
                ServiceClient.SetAuthToken("X-Brasalia-Token", BasePreferences.RememberMe.BrasaliaToken);
                RuntimeSettings.Session.CurrentUser = BasePreferences.UserAuth;
                RuntimeSettings.Session.CurrentClub = BasePreferences.ClubAuth;
                RuntimeSettings.Session.CurrentUserProfile = BasePreferences.UserProfile;
                RuntimeSettings.Session.CurrentClubSettings = BasePreferences.ClubSettings;
                RuntimeSettings.Session.ProductTypes = BasePreferences.ProductTypes?.ToArray();
                RuntimeSettings.AppSettings = BasePreferences.AppSettings;
                RuntimeSettings.ContentProviders = BasePreferences.ContentProviders;
                RuntimeSettings.Permissions = BasePreferences.Permissions;

                // Without a club or time zone the clock uses UTC; an id that
                // FindSystemTimeZoneById does not know throws and ends in LogOut.
                string clubTimeZone = RuntimeSettings.Session.CurrentClub?.TimeZone ?? TimeZoneInfo.Utc.Id;
                Resolver.Resolve<Clock>().TimeZone = TimeZoneInfo.FindSystemTimeZoneById(clubTimeZone);

                RuntimeSettings.LoadSavedData();

                Navigation.InitializeBottomTabs();

                // The user's own locale wins over the club's; e.g. a null UserLocale with a club
                // locale of fr selects fr.
                Localization.CurrentLanguageCode = BasePreferences.UserLocale ?? BasePreferences.ClubSettings.Locale;
                Application.SetupLocalizationOverrides();

                // Passing autoLogout as true only switches the failure message to the system
                // log-out wording.
                await ProceedBackgroundLogin(autoLogout: true);
                autoLogged = true;
            }
            catch (SyncSettingsException e)
            {
                logoutException = e;
            }
            catch (LogoutException e)
            {
                logoutException = e;
            }
            catch (Exception e)
            {
                // Because other errors are wrapped here, logoutException is never null when
                // autoLogged is false, so the LogOut below always skips the language reset and the
                // login page.
                logoutException = new BaseException(e.Message, e);
            }

            if (!autoLogged)
            {
                LogOut(logoutException);
            }

            return autoLogged;
        }

        /// <summary>
        /// Needs Session.CurrentUser to be set. A successful response goes to SyncAppSettings; any
        /// other status throws LogoutException with a message chosen by autoLogout and a second
        /// string naming the endpoint, error type and exception.
        /// </summary>
        public async Task ProceedBackgroundLogin(bool autoLogout = false)
        {
            var request = new Request
            {
                UserId = RuntimeSettings.Session.CurrentUser.Id,
            };

            var response = await new SessionsController().SwitchAccountAsync(request);

            if (response.IsSuccessStatusCode)
            {
                await SyncAppSettings(response);
            }
            else
            {
                throw new LogoutException(
                     $"{(autoLogout ? "System log out." : "Server returned an error when syncing account.")}",
                     $"/sessions/switch_account - {response.ErrorType} ({response.Exception})");
            }
        }

        /// <summary>
        /// Subclass hook for applying the server response; the base version does nothing and
        /// completes immediately.
        /// </summary>
        protected virtual Task SyncAppSettings(Response response)
        {
            return Task.FromResult(false);
        }

        /// <summary>
        /// Settings are synced before the home page is shown, and the login event with model,
        /// manufacturer, OS version, platform and idiom is tracked only if ShowHomePage returns
        /// true.
        /// </summary>
        public async Task OnLoginSucceeded(Response response)
        {
            await SyncAppSettings(response);

            if (await Application.ShowHomePage())
            {
                var deviceInfo = new Dictionary<string, string>
                {
                    { "Model", Xamarin.Essentials.DeviceInfo.Model },
                    { "Manufacturer", Xamarin.Essentials.DeviceInfo.Manufacturer },
                    { "VersionOS", Xamarin.Essentials.DeviceInfo.VersionString },
                    { "Platform", Xamarin.Essentials.DeviceInfo.Platform.ToString() },
                    { "Idiom", Xamarin.Essentials.DeviceInfo.Idiom.ToString() }
                };
                StatsController.TrackLogInEvent("", deviceInfo);
            }
        }

        public async Task CleanAccountAsync()
        {
            // The server session is ended first; if that call throws, none of the local clearing
            // below runs.
            await new SessionsController().DestroyAsync();
            BasePreferences.LogOut();
            RuntimeSettings.Reset();
            ServiceClient.ResetClient();
            Resolver.Resolve<IRepository>().ClearTables();
            Resolver.Resolve<FileDownloader>().LoadCachedFiles(true);
        }

        /// <summary>
        /// Being async void, this returns to its caller at the first await, so TryAutologin reports
        /// false before cleanup completes, and exceptions raised here do not reach the caller.
        /// </summary>
        public async void LogOut(BaseException exception = null)
        {
            StatsController.TrackLogoutEvent(exception);
            // The user id is read before CleanAccountAsync calls RuntimeSettings.Reset.
            UnsubscribeUser(RuntimeSettings.Session.CurrentUser?.Id);

            await CleanAccountAsync();

            // Only a call without an exception resets the language and shows the login page.
            if (exception == null)
            {
                Localization.CurrentLanguageCode = null;
                Application.ShowLoginPage(false);
            }
        }

        /// <summary>
        /// Subscribes the id to push notifications and tags the logging provider with it; a null id
        /// does nothing.
        /// </summary>
        protected void SubscribeUser(long? id)
        {
            if (id != null)
            {
                PushNotification.Subscribe(id.Value);
                Resolver.Resolve<ILoggingServiceProvider>().SetUserId(id.ToString());
            }
        }

        /// <summary>
        /// Clears the logging user id even when id is null, unlike SubscribeUser.
        /// </summary>
        void UnsubscribeUser(long? id)
        {
            if (id != null)
            {
                PushNotification.Unsubscribe(id.Value);
            }

            Resolver.Resolve<ILoggingServiceProvider>().SetUserId(string.Empty);
        }
    }
}
