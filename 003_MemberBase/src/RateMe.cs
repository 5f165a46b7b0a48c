/*
 * Counts successful bookings and completed workouts and, after each count, may ask the user to
 * rate the app. The dialog appears only when three things hold: a well-formed absolute store URL
 * is configured, no earlier Yes or No answer is stored, and ShouldShowAlert agrees. The base
 * ShouldShowAlert always returns false, so a subclass must override it for the dialog to show. The
 * answer is recorded on the settings object taken from preferences, which is assigned back to
 * preferences after the dialog.
 */
using System;
using System.Threading.Tasks;
using App.Platform.Ioc;
using App.Platform.Localization;
using App.Platform.Models.Settings;
using App.Platform.Services.LauncherService;
using App.Platform.Services.PreferenceService;
using App.Platform.Services.SettingsService;
using App.Platform.Utils;
using Xamarin.Forms;

namespace Member.Base
{
    [Provides(typeof(RateMe), Singleton = true)]
    public class RateMe
    {
        protected RateMeSettings Settings { get; }

        protected IBasePreferences Preferences { get; }

        public RateMe()
        {
            Preferences = Resolver.Resolve<IBasePreferences>();

            Settings = Preferences.RateMeSettings;
        }

        public async Task EventSuccessfullBooking()
        {
            // The counter changes on the cached settings object. It is assigned back to
            // Preferences only when ShowAlertIfNeeded gets past its checks and shows the dialog.
            Settings.BookingCount++;
            await ShowAlertIfNeeded();
        }

        public async Task EventWorkoutCompleted()
        {
            Settings.WorkoutCount++;
            await ShowAlertIfNeeded();
        }

        protected virtual bool ShouldShowAlert()
        {
            return false;
        }

        protected virtual void LaterButtonAction()
        {
        }

        private async Task ShowAlertIfNeeded()
        {
            //	skip if not configured
            string rateUrl = Resolver.Resolve<IRuntimeSettingsService>().StoreUrl;
            if (string.IsNullOrEmpty(rateUrl) || !Uri.IsWellFormedUriString(rateUrl, UriKind.Absolute))
            {
                return;
            }

            // user already rejected or agreed
            if (Settings.YesPressed || Settings.NoPressed)
            {
                return;
            }

            //  depends on the app
            if (!ShouldShowAlert())
            {
                return;
            }

            RateMeLocalization localization = Resolver.Resolve<ILocalization>().RateMe;

            string result = await Resolver.Resolve<IExtendedAlert>().DisplayAlert(
                localization.Title,
                localization.Text,
                localization.NoButton,
                localization.YesButton,
                localization.LaterButton
            );

            if (result == localization.YesButton)
            {
                Settings.YesPressed = true;
                // On iOS the review action query is appended to the store URL; other platforms
                // open the URL unchanged.
                rateUrl += Device.RuntimePlatform == "iOS" ? "?action=write-review" : string.Empty;
                await Resolver.Resolve<ILauncherService>().TryOpenAsync(rateUrl);
            }
            else if (result == localization.LaterButton)
            {
                // Later does not block future prompts here, because the checks above look only at
                // Yes and No.
                LaterButtonAction();
                Settings.LaterPressed = true;
            }
            else if (result == localization.NoButton)
            {
                Settings.NoPressed = true;
            }

            Preferences.RateMeSettings = Settings;
        }
    }
}
