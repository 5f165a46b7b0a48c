/*
 * Sets up the member app's startup. It registers navigation, localization, runtime-settings and
 * user-config services. On start it runs the login flow, which tries an automatic login and then
 * goes either to the home root or to the getting-started and login pages. The home root is set
 * after the base commitment check passes, and it then reopens the last app link and records an app
 * open. Runtime settings supply section and workout titles that replace the default localized page
 * titles, and a static Events class lets other code raise and observe user login and logout.
 */
using App.Platform.Api.Controllers.Clubs;
using App.Platform.Api.Controllers.Stats;
using App.Platform.Api.Controllers.Users;
using App.Platform.Exceptions;
using App.Platform.Ioc;
using App.Platform.Localization;
using App.Platform.Services.AppLinkService;
using App.Platform.Forms;
using App.Platform.Forms.Pages;
using App.Platform.Forms.Pages.Auth;
using App.Platform.Forms.Pages.Commitment;
using App.Platform.Services;
using App.Platform.Services.Navigation;
using App.Platform.Services.PreferenceService;
using App.Platform.Services.SettingsService;
using App.Platform.Utils;
using Brasalia.Core.Api.Models.Serialize;
using Member.Base.Api.Models.Serialize;
using Member.Base.Api.Models.Serialize.Excercise;
using Member.Base.Pages.Auth;
using Member.Base.Pages.Home;
using Member.Base.Pages.Scan;
using Member.Base.Pages.Services;
using Member.Base.Pages.Settings;
using Member.Base.Pages.Trainers;
using Member.Base.Pages.Workouts;
using Member.Base.Services;
using Member.Base.Services.SettingsService;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using App.Platform.Api.Controllers;
using LoginPage = App.Platform.Forms.Pages.Auth.LoginPage;
using MobileApplicationSection = Brasalia.Core.Api.Models.Serialize.MobileApplicationSection;
using MobileApplicationWorkout = Brasalia.Core.Api.Models.Serialize.MobileApplicationWorkout;

namespace Member.Base
{
    public class Application : App.Platform.Forms.Application
    {
        protected override void OnStart()
        {
            base.OnStart();

            // InitializeAsync is not awaited, so ShowLoginPage and push registration start while
            // navigation setup may still be in progress.
            NavigationService.InitializeAsync();
            ShowLoginPage();

            TryRegisteringForPushNotifications();
        }

        public override void RegisterTypes(IDependencyContainer c)
        {
            base.RegisterTypes(c);

            c.RegisterSingle<App.Platform.Services.Navigation.INavigationService, Services.NavigationService>();
            // One Localization instance is registered both as itself and as ILocalization.
            // SetupLocalizationOverrides, which resolves the concrete type, therefore edits the
            // same object that code reading ILocalization sees.
            var l = new Localization();
            c.RegisterSingle(l);
            c.RegisterSingle<ILocalization>(l);

            c.RegisterSingle<App.Platform.Services.SettingsService.IRuntimeSettingsService, Services.RuntimeSettingsService>();

            c.Register<App.Platform.Services.SettingsService.IUserConfigService, Services.SettingsService.UserConfigService>();
        }

        public override void OnPushNotificationTokenObtained(string deviceToken) { }

        /// <summary>
        /// When the base commitment step returns false, nothing more is shown and the result is
        /// false. Otherwise the flyout root is set, the app link service opens the last link on top
        /// of it, the open is tracked, and the result is true.
        /// </summary>
        public override async Task<bool> ShowHomePage()
        {
            if (await base.ShowCommitmentPage())
            {
                ShowRootPage();
                
                        var link = Resolver.Resolve<IAppLinkService>();
                        link.OpenLastLink();
                        StatsController.TrackAppOpen();
                
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// With no page type given, the root is HomePage, and any intent is passed through to the
        /// page; the SetRootAsync call is not awaited, so this returns before the root is in place.
        /// </summary>
        public virtual void ShowRootPage(Type startHomePage = null, object homePageIntent = null)
        {
            if (startHomePage == null)
            {
                startHomePage = typeof(HomePage);
            }

            NavigationService.SetRootAsync<App.Platform.Forms.Pages.ContentPage>(startHomePage, null, homePageIntent, RootNavigationType.FlyoutPage);
        }

        public override async Task InitialAppSync()
        {
            // Location is awaited before linked clients are initialized, so the second step starts
            // only after the first completes, and a failure in either propagates to the caller.
            var settings = Resolver.Resolve<App.Platform.Services.SettingsService.IRuntimeSettingsService>();

            await settings.InitializeLocation();
            await settings.InitializeLinkedClients();
        }

        /// <summary>
        /// These defaults drive the login flow and are virtual so a subclass can skip the
        /// getting-started page, switch to OAuth login or show the tutorial.
        /// </summary>
        public virtual bool ShouldShowGettingStartedPage => true;
        public virtual bool ShouldShowCommitmentPage()
        {
            return true;
        }

        public virtual bool ShouldShowTutorialPage => false;
        public virtual bool ShouldUseOAuthLogin => false;

        /// <summary>
        /// Being async void, this cannot be awaited by callers such as OnStart, and exceptions
        /// after the first await do not reach them. A successful automatic login goes straight to
        /// ShowHomePage; otherwise the getting-started page may run first, and the login root
        /// replaces it once it reports a result.
        /// </summary>
        public override async void ShowLoginPage(bool doNotShowGettingStartedPage = false)
        {
            base.ShowLoginPage();

            if (await Resolver.Resolve<IUserConfigService>().TryAutologin())
            {
                await ShowHomePage();
            }
            else
            {
                // The parameter suppresses the page even when ShouldShowGettingStartedPage is
                // true; for example, passing true skips straight to the login root.
                if (!doNotShowGettingStartedPage && ShouldShowGettingStartedPage)
                {
                    await ShowGettingStartedPage();
                }

                if (ShouldUseOAuthLogin)
                {
                    await NavigationService.SetRootAsync<OAuthLoginPage>();
                }
                else
                {
                    await NavigationService.SetRootAsync<LoginPage>();
                }
            }
        }

        /// <summary>
        /// Waits until the page produces its bool result; the value is discarded, so it serves only
        /// as a signal that the user finished the page.
        /// </summary>
        public async Task ShowGettingStartedPage()
        {
            var connectionPage = await NavigationService.SetRootAsync<GettingStartedPage>();
            await connectionPage.WaitForResult<bool>();
        }

        public override async void BackdoorCheckVersion()
        {
            await CheckForNewVersion();
        }

        public override void BackdoorLoginAsUser(string email)
        {
            // The cast throws if the page the container resolves for LoginPage is not a
            // BaseLoginPage.
            var page = (BaseLoginPage)Resolver.Resolve<LoginPage>();
            page.BackdoorLoginAsUser(email);
        }

        /// <summary>
        /// Sets two global layout flags and registers the progressive pages for ServicePage and
        /// HomePage, so resolving those page types through this container yields the progressive
        /// variants.
        /// </summary>
        protected void RegisterProgressivePages(IDependencyContainer c)
        {
            UIConfig.IsProgressiveBottomBar = true;
            App.Platform.GlobalConfig.IsSocialsOnMenuLayout = true;

            c.Register<ServicePage, ProgressiveServicePage>();
            c.Register<HomePage, ProgressiveHomePage>(); 
        }

        protected override async void OnResume()
        {
            base.OnResume();

            var prefs = Resolver.Resolve<IBasePreferences>();
            // The commitment check is repeated on resume only when stored credentials exist. If it
            // passes while a commitment page is the main page, the flyout root replaces that page;
            // otherwise the current page stays.
            if (prefs.RememberMe != null || prefs.UserAuth != null)
            {
                if (await base.ShowCommitmentPage() && MainPage is BaseCommitmentPage)
                {
                    ShowRootPage();
                }
            }
        }

        public override bool CheckOfflinePermission()
        {
            var prefs = Resolver.Resolve<IBasePreferences>();

            // Offline access is allowed exactly when the club settings have access control
            // enabled.
            return prefs.ClubSettings.AccessControlEnabled;
        }

        public override async Task ActivateOfflinePage()
        {
            var page = await Resolver.Resolve<App.Platform.Services.Navigation.INavigationService>().PushModalAsync<EmptyIntent, GenerateQRCodePage>();
            // The modal QR code page gets an X-mark left button so it can be closed.
            page.UpdateNavigationBar(NavigationBarLeftButton.XMark);
        }

        public override void SetupLocalizationOverrides()
        {
            var settings = Resolver.Resolve<App.Platform.Services.SettingsService.IRuntimeSettingsService>().AppSettings;
            var localize = Resolver.Resolve<Localization>();

            // A null list leaves that whole group of titles unchanged. Within a list, each title
            // comes from the first entry for its section or button, and the current title is kept
            // when nothing matches or the Title is null. For example, a MoreServices entry titled
            // "Extras" sets ServicesPage.Title to "Extras" while the other three keep their
            // defaults.
            if (settings.Sections != null)
            {
                localize.ServicesPage.Title = settings.Sections.FirstOrDefault(x => x.Section == MobileApplicationSection.Section.MoreServices)?.Title ?? localize.ServicesPage.Title;
                localize.ServicePackagesPage.Title = settings.Sections.FirstOrDefault(x => x.Section == MobileApplicationSection.Section.MobilePackages)?.Title ?? localize.ServicePackagesPage.Title;
                localize.SchedulePage.ClubScheduleTitle = settings.Sections.FirstOrDefault(x => x.Section == MobileApplicationSection.Section.CompanySchedule)?.Title ?? localize.SchedulePage.ClubScheduleTitle;
                localize.TrainersPage.Title = settings.Sections.FirstOrDefault(x => x.Section == MobileApplicationSection.Section.MobileTrainers)?.Title ?? localize.TrainersPage.Title;
            }

            if (settings.Workouts != null)
            {
                localize.WorkoutsPage.Title = settings.Workouts.FirstOrDefault(x => x.Button == MobileApplicationWorkout.Button.Workout)?.Title ?? localize.WorkoutsPage.Title;
                localize.AnnouncementsPage.Title = settings.Workouts.FirstOrDefault(x => x.Button == MobileApplicationWorkout.Button.Announcements)?.Title ?? localize.AnnouncementsPage.Title;
                localize.StopwatchPage.Title = settings.Workouts.FirstOrDefault(x => x.Button == MobileApplicationWorkout.Button.Timer)?.Title ?? localize.StopwatchPage.Title;
            }
        }

        protected override void SetupLocalization()
        {
            Resolver.Resolve<ILocalization>().CurrentLanguageCode = null;
        }

        protected override bool UsePushNotifications => true;
    }

    /// <summary>
    /// Each static event starts with an empty handler that outside code cannot remove, so the Fire
    /// methods invoke the events without a null check.
    /// </summary>
    public class Events
    {
        public delegate void NoParamsEventHandler();

        public static event NoParamsEventHandler UserLogIn = () => { };
        public static event NoParamsEventHandler UserLogOut = () => { };

        public static void FireUserLogIn()
        {
            UserLogIn();
        }

        public static void FireUserLogOut()
        {
            UserLogOut();
        }
    }
}
