/*
 * Serves as the shared base for a Xamarin.Forms app: it registers services in the dependency
 * container, starts them in OnStart, and offers virtual hooks that derived apps override for
 * pages, localization, service clients and test backdoors. OnStart resolves the services that
 * RegisterTypes registers, so registration has to happen before startup. After startup it keeps
 * one connectivity popup and the navigation service in fields; service-client status events reuse
 * that popup, and the commitment flow uses the navigation service. Other parts handle app-version
 * checks, cookies carrying the session, ordered confirmation pages, URL and app-link dispatch,
 * orientation masks and push-notification token requests.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using App.Platform.Api.Controllers;
using App.Platform.Api.Controllers.Users;
using App.Platform.Api.Network;
using App.Platform.Forms.Pages;
using App.Platform.Forms.Pages.Commitment;
using App.Platform.Forms.Popups;
using App.Platform.Ioc;
using App.Platform.Localization;
using App.Platform.Media.Audio;
using App.Platform.Providers;
using App.Platform.Services;
using App.Platform.Services.AnalyticsService;
using App.Platform.Services.AppLinkService;
using App.Platform.Services.DatabaseService;
using App.Platform.Services.LauncherService;
using App.Platform.Services.LoggingService;
using App.Platform.Services.Navigation;
using App.Platform.Services.PaymentsService;
using App.Platform.Services.PreferenceService;
using App.Platform.Services.PushNotificationService;
using App.Platform.Services.ResourceService;
using App.Platform.Services.SettingsService;
using App.Platform.Utils;
using Brasalia.Core.Api;
using Brasalia.Core.Api.Models.Serialize.Profile;
using Brasalia.Core.Api.Models.Serialize.User;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace App.Platform.Forms
{
    using Stripe = App.Platform.Services.PaymentsService.Stripe;

    public abstract class Application : Xamarin.Forms.Application, IDependencyRegistrator
    {
        /// <summary>
        /// Each event starts with an empty handler, so raising it with no subscribers does not
        /// throw a NullReferenceException.
        /// </summary>
        public event Action<object> OnApplicationStarted = a => { };
        public event Action OnApplicationMinimized = () => { };
        public event Action OnApplicationMaximized = () => { };
        
        /// <summary>
        /// BackdoorEnableInternet registers this instance as the IServiceClient, restoring it after
        /// BackdoorDisableInternet.
        /// </summary>
        protected IServiceClient workingServiceClient;
        protected INavigationService NavigationService;
        /// <summary>
        /// Names of embedded style dictionaries that OnStart passes, in this order, to
        /// ApplyStyleDictionary.
        /// </summary>
        private readonly string[] _defaultCollection = {
            "Variables",
            "Styles",
            "Toolbar",
            "BottomToolbar",
            "Submenu",
            "ValidationShim",
        };
        
        public virtual void BackdoorSetBaseURL(string baseUrl)
        {
            // InitializeServiceClient is empty in this class, so this call changes nothing unless
            // a derived app overrides it.
            InitializeServiceClient(baseUrl);
        }

        public virtual void BackdoorSetClock(string timeString)
        {
            // The TryParse result is not checked; if parsing fails, time keeps its default
            // DateTime.MinValue and the clock is set to that.
            DateTime.TryParse(timeString, out var time);
            Resolver.Resolve<Clock>().Set(time);
        }
        
        public virtual void BackdoorCheckVersion() {}
        public virtual void BackdoorDisableSound()
        {
            // Re-registers both audio interfaces, so later resolutions return the dummy players
            // instead of real ones.
            Resolver.Resolve<IDependencyContainer>().Register<ISoundPlayer, DummySoundPlayer>();
            Resolver.Resolve<IDependencyContainer>().Register<IMusicPlayer, DummyMusicPlayer>();
        }
        public virtual void BackdoorDisableInternet() {}
        public virtual void BackdoorEnableInternet()
        {
            // The field's static type is IServiceClient, so the stored client is registered under
            // that interface.
            Resolver.Resolve<IDependencyContainer>().Register(workingServiceClient);
        }
        public virtual void BackdoorLoginAsUser(string email) {}
        
        /// <summary>
        /// Casts Xamarin.Forms' Current; the cast throws if the running application is not derived
        /// from this class.
        /// </summary>
        public static Application Instanse => (Application) Current;
        
        /// <summary>
        /// 1 means no scaling; derived apps override it to return another multiplier.
        /// </summary>
        public virtual double GlobalFontScale() => 1;
        
        public bool ApplicationStarted { get; set; }

        protected override void OnStart()
        {
            base.OnStart();
            // Turns on the Xamarin.Forms experimental Shapes feature flag.
            Device.SetFlags(new[] { "Shapes_Experimental" });
            
            InitializeCalendars();
            InitializeAppCenter();
            SetupLocalization();
            // Styles are applied after localization setup and before any page is created, so pages
            // built later can find the style resources.
            ApplyStyleDictionary(_defaultCollection);
        
            // Local storage is initialized before the push service and the file downloader, which
            // run right after it.
            Resolver.Resolve<ISqliteStorage>().Initialize();
            Resolver.Resolve<IPushNotificationService>().Initialization(UsePushNotifications);
            Resolver.Resolve<FileDownloader>().LoadCachedFiles();
            
            NavigationService = Resolver.Resolve<INavigationService>();
            
            // One popup instance is created here and reused for every connectivity change.
            _connectionErrorPopup = new ConnectivityPopup();

            ApplicationStarted = true;
            // ApplicationStarted is set first, so subscribers see it as true; each one receives
            // this application as its argument.
            OnApplicationStarted(this);
            
            var serviceClient = Resolver.Resolve<IServiceClient>();
            // The handler is attached only after startup, so status changes raised earlier show no
            // popup. _connectionErrorPopup is already assigned by this point, so the handler can
            // use it.
            serviceClient.ConnectivityStatusChanged += ShowConnectivityErrorPopup;
        }

        public virtual void RegisterTypes(IDependencyContainer c)
        {
            // The same instance is set on the container and registered as a singleton.
            var appDomain = new AppDomain();
            
            c.AppDomain = appDomain;

            c.RegisterSingle(appDomain);
            // Registers the running instance, so resolving Application returns this object rather
            // than a new one.
            c.RegisterSingle<Application>(this);
            
            // Runs before the explicit registrations below.
            c.AutoregisterImplementations();

            // services
            c.RegisterSingle<IConfiguration, Configuration>();
            c.RegisterSingle<INavigationService, NavigationService>();
            c.RegisterSingle<IDialogService, DialogService>();
            c.RegisterSingle<IServiceClient, ModernJsonClient>();
            
            // Both logging implementations are added to one collection under ILoggingService.
            c.RegisterCollection<ILoggingService, AppCenterLoggingService>();
            c.RegisterCollection<ILoggingService, DebugLoggingService>();
            
            c.RegisterCollection<IAnalyticsService, AppCenterAnalyticsService>();
            
            c.RegisterSingle<ILoggingServiceProvider, LoggingServiceProvider>();
            c.RegisterSingle<IAnalyticsServiceProvider, AnalyticsServiceProvider>();

            c.RegisterSingle<IStripe, Stripe>();
            
            c.Register<ILauncherService, LauncherService>();
            c.Register<IResourceDictionaryService, ResourceDictionaryService>();
            c.Register(typeof(ConnectivityService));

            // Called last, so a derived app's page overrides are registered after all base
            // services.
            SetupPageOverrides(c);
        }

        protected virtual void SetupPageOverrides(IDependencyContainer c) {}
        protected virtual void InitializeServiceClient(string baseUrl) {}
        
        /// <summary>
        /// Creates one instance of each listed System.Globalization calendar and keeps none of
        /// them.
        /// </summary>
        private void InitializeCalendars()
        {
            var chineseLunisolarCalendar = new ChineseLunisolarCalendar();
            var hebrewCalendar           = new HebrewCalendar();
            var hijriCalendar            = new HijriCalendar();
            var japaneseCalendar         = new JapaneseCalendar();
            var japaneseLunisolarCalendar= new JapaneseLunisolarCalendar();
            var koreanCalendar           = new KoreanCalendar();
            var koreanLunisolarCalendar  = new KoreanLunisolarCalendar();
            var persianCalendar          = new PersianCalendar();
            var taiwanCalendar           = new TaiwanCalendar();
            var taiwanLunisolarCalendar  = new TaiwanLunisolarCalendar();
            var thaiBuddhistCalendar     = new ThaiBuddhistCalendar();
            var umAlQuraCalendar         = new UmAlQuraCalendar();
        }

        private void InitializeAppCenter()
        {
            // If the AppCenter section is null, the null-conditionals leave both values empty,
            // giving "ios=;android=".
            var appCenter = Resolver.Resolve<IConfiguration>().AppCenter;
            AppCenter.Start($"ios={appCenter?.IOS};android={appCenter?.Android}",
                typeof(Analytics), typeof(Crashes));

            // Each crash report then gets the logs backup attached by the callback below.
            Crashes.GetErrorAttachments = GetErrorAttachmentsCallback;
        }

        private ErrorAttachmentLog[] GetErrorAttachmentsCallback(ErrorReport report)
        {
            // The file name holds the local day-month-year and the 24-hour hour and minute.
            var logname = $"logs_backup_{DateTime.Now:dd-MM-yyyy_HH-mm}.txt";
            var logsBackup = Resolver.Resolve<ILoggingServiceProvider>().GetLogsBackup();
           
            return new []{ ErrorAttachmentLog.AttachmentWithText(logsBackup, logname) };
        }

        /// <summary>
        /// Raises OnApplicationMinimized for its subscribers.
        /// </summary>
        public void TriggerApplicationMinimized()
        {
            OnApplicationMinimized();
        }

        /// <summary>
        /// Raises OnApplicationMaximized for its subscribers.
        /// </summary>
        public void TriggerApplicationMaximized()
        {
            OnApplicationMaximized();
        }

        /// <summary>
        /// Loads the named embedded dictionaries into this application's Resources.
        /// </summary>
        public void ApplyStyleDictionary(string[] collection)
        {
            Resolver.Resolve<IResourceDictionaryService>().ApplyStylesFromEmbedded(
                Resources,
                collection
            );
        }

        /// <summary>
        /// Asks the versions API for the latest version of this app on the current platform. It
        /// stores the store URL, then prompts and opens the store when the returned version is
        /// newer than the installed one.
        /// </summary>
        public async Task CheckForNewVersion()
        {
            var versionResult = await new VersionsController().CheckAsync(
                new Brasalia.Core.Api.Models.Versions.Check.Request()
                {
                    App = Resolver.Resolve<IConfiguration>().App,
                    Platform = Device.RuntimePlatform == Device.iOS
                        ? Brasalia.Core.Api.Models.Versions.Check.Request.PlatformEnum.IPhoneOS
                        : Brasalia.Core.Api.Models.Versions.Check.Request.PlatformEnum.Android,
                }
            );

            // Saved before the version is parsed, so the store URL is stored even when the version
            // string is invalid.
            Resolver.Resolve<IRuntimeSettingsService>().StoreUrl = versionResult.Url;

            // An empty or malformed version string ends the check quietly, with no prompt.
            if (!Version.TryParse(versionResult.Version, out var versionFromBack))
            {
                return;
            }

            // Version compares each part in turn: a returned "2.1.0" against an installed 2.0.5
            // gives 1 > 0 in the minor part, so the alert is shown.
            if (versionFromBack > AppInfo.Version)
            {
                var alert = Resolver.Resolve<ILocalization>().OutdatedVersionAlert;
                await Resolver.Resolve<IDialogService>().PushConfirmationPopup(alert);
                // Runs after the popup's task completes; the popup's result is not inspected
                // before the store URL is opened.
                await Resolver.Resolve<ILauncherService>().TryOpenAsync(versionResult.Url);
            }
        }

        /// <summary>
        /// Maps each service-client status onto the shared popup; statuses not listed here leave
        /// the popup unchanged.
        /// </summary>
        private void ShowConnectivityErrorPopup(ConnectivityStatus connectivityStatus)
        {
            switch (connectivityStatus)
            {
                case ConnectivityStatus.ServerInvalid:
                    _connectionErrorPopup.UpdateErrorContent(Resolver.Resolve<ILocalization>().NoServerConnectionAlert);
                    Resolver.Resolve<IDialogService>().PushPopup(_connectionErrorPopup);
                    break;
                case ConnectivityStatus.NoInternet:
                    // Offline mode is assumed not allowed when the preference was never stored.
                    var isOfflineAllowed = Resolver.Resolve<IPreferencesService>().Get(AppPrefs.OFFLINE_ALLOWED, false);
                    _connectionErrorPopup.UpdateButtons(Resolver.Resolve<ILocalization>().NoInternetConnectionAlert, isOfflineAllowed);
                    Resolver.Resolve<IDialogService>().PushPopup(_connectionErrorPopup);
                    break;
                case ConnectivityStatus.InternetOkServerInvalid:
                    _connectionErrorPopup.UpdateErrorContent(Resolver.Resolve<ILocalization>().NoServerConnectionAlert);
                    Resolver.Resolve<IDialogService>().PushPopup(_connectionErrorPopup);
                    break;
                case ConnectivityStatus.Ok:
                    // Ok closes the popup only if it is shown, so repeated Ok events do nothing.
                    if (_connectionErrorPopup.IsShown) _connectionErrorPopup.Close();
                    break;
            }
        }

        #region Localization

        /// <summary>
        /// Empty hook that OnStart calls before styles are applied; derived apps put their
        /// localization setup here.
        /// </summary>
        protected virtual void SetupLocalization()
        {
        }

        public virtual void SetupLocalizationOverrides()
        {
        }

        #endregion

        #region Cookie

        /// <summary>
        /// Builds two cookies for the given domain from the current session: the service client's
        /// token, and a JSON description of the user. The session must hold a current user and
        /// profile; otherwise the member accesses below throw.
        /// </summary>
        public virtual List<Cookie> GetCookies(string domain)
        {
            var session = Resolver.Resolve<IRuntimeSettingsService>().Session;
            Form     userProfile = session.CurrentUserProfile;
            Auth     user = session.CurrentUser;

            // Doubled braces are literal braces in the interpolated string. id and home_id are
            // written unquoted as numbers, and the other fields as quoted strings.
            var brasaliaUser =
                $"{{\"id\":{user.Id},\"name\":\"{user.Name}\",\"strike_out\":\"{userProfile.StrikeOutTill}\",\"alt_id\":\"{user.AltId}\",\"home_id\":{user.HomeLocationId},\"email\":\"{user.Email}\"}}";

            var cookies = new List<Cookie>
            {
                BuildCookie(domain, "brasalia_token", Resolver.Resolve<IServiceClient>().Token),
                BuildCookie(domain, "brasalia_user", brasaliaUser)
            };
            return cookies;
        }

        protected Cookie BuildCookie(string domain, string key, string value)
        {
            // The value is percent-encoded, so the JSON's quotes, braces and commas become %22,
            // %7B and %2C. Path "/" covers the whole domain, and HttpOnly false lets page scripts
            // read the cookie.
            return new Cookie(key, Uri.EscapeDataString(value))
            {
                Path = "/",
                HttpOnly = false,
                Domain = domain,
            };
        }

        #endregion

        #region Page Confirmations/Commitment

        /// <summary>
        /// Shows each pending confirmation page in a fixed order and waits for every result. It
        /// returns false and logs out on the first refusal, and returns true when there are none or
        /// all succeed.
        /// </summary>
        protected async Task<bool> ShowCommitmentPage()
        {
            var pendingConfirmations = await new ConfirmationsController().IndexAsync();

            // A null list from the server means nothing is pending, so the user may continue.
            if (pendingConfirmations.Confirmations == null)
            {
                return true;
            }
            
            // This array sets the display order, whatever order the server returns; types not
            // listed here are never shown.
            var order = new[]
            {
                Brasalia.Core.Api.Models.Serialize.Confirmation.ActualConfirmationTypeEnum.SelectHomeClubOnReactivate,
                Brasalia.Core.Api.Models.Serialize.Confirmation.ActualConfirmationTypeEnum.LocationAndPhoneConfirmationEmailWhilstPending,
                Brasalia.Core.Api.Models.Serialize.Confirmation.ActualConfirmationTypeEnum.LocationAndPhoneConfirmationSmsWhilstPending,
                Brasalia.Core.Api.Models.Serialize.Confirmation.ActualConfirmationTypeEnum.LocationAndPhoneConfirmationEmailWhilstActive,
                Brasalia.Core.Api.Models.Serialize.Confirmation.ActualConfirmationTypeEnum.LocationAndPhoneConfirmationSmsWhilstActive,
                Brasalia.Core.Api.Models.Serialize.Confirmation.ActualConfirmationTypeEnum.TemporaryPasswordWhilstActive,
                Brasalia.Core.Api.Models.Serialize.Confirmation.ActualConfirmationTypeEnum.QuestionnaireWithSupportsSignup,
                Brasalia.Core.Api.Models.Serialize.Confirmation.ActualConfirmationTypeEnum.WelcomeSlidesInitial,
            };

            foreach (var actualConfirmationType in order)
            {
                // Only the first confirmation of each type is used; duplicates of the same type
                // are skipped.
                var confirmation = pendingConfirmations.Confirmations.FirstOrDefault(x => x.ActualConfirmationType ==
                    actualConfirmationType);

                if (confirmation == null)
                {
                    continue;
                }

                var page = GetCommitmemtPageForConfirmation(confirmation);
                if (page == null)
                {
                    continue;
                }

                // The page becomes the navigation root. Its Confirmation is set in the init
                // callback, and the loop then awaits the page's bool result before moving to the
                // next type.
                var result = await (await NavigationService.SetRootAsync<BaseCommitmentPage>(page, p =>
                {
                    p.Confirmation = confirmation;
                })).WaitForResult<bool>();

                if (!result)
                {
                    // Logging out here stops the remaining confirmations and the tutorial.
                    Resolver.Resolve<IUserConfigService>().LogOut();
                    return false;
                }
            }
            
            // The tutorial follows only if at least one listed type other than
            // WelcomeSlidesInitial was pending and tutorial assets exist. For example, a list with
            // only WelcomeSlidesInitial skips it, while a list with TemporaryPasswordWhilstActive
            // shows it.
            if (pendingConfirmations.Confirmations.Any(x => x.ActualConfirmationType != Brasalia.Core.Api.Models.Serialize.Confirmation.ActualConfirmationTypeEnum.WelcomeSlidesInitial && order.Contains(x.ActualConfirmationType)) && GlobalConfig.TutorialAssets != null)
            {
                await (await NavigationService.SetRootAsync<TutorialCommitmentPage>()).WaitForResult<bool>();
            }
            
            return true;
        }

        /// <summary>
        /// Chooses the page type for a confirmation; types with no case return null, and the caller
        /// skips them.
        /// </summary>
        private Type GetCommitmemtPageForConfirmation(Brasalia.Core.Api.Models.Serialize.Confirmation.Index confirmation)
        {
            switch (confirmation.ActualConfirmationType)
            {
                case Brasalia.Core.Api.Models.Serialize.Confirmation.ActualConfirmationTypeEnum.LocationAndPhoneConfirmationEmailWhilstPending:
                    return typeof(CommitmentPage);
                case Brasalia.Core.Api.Models.Serialize.Confirmation.ActualConfirmationTypeEnum.LocationAndPhoneConfirmationSmsWhilstPending:
                    return typeof(WebViewCommitmentPage);
                case Brasalia.Core.Api.Models.Serialize.Confirmation.ActualConfirmationTypeEnum.LocationAndPhoneConfirmationEmailWhilstActive:
                    return typeof(WebViewCommitmentPage);
                case Brasalia.Core.Api.Models.Serialize.Confirmation.ActualConfirmationTypeEnum.LocationAndPhoneConfirmationSmsWhilstActive:
                    return typeof(MemberPinCommitmentPage);
                case Brasalia.Core.Api.Models.Serialize.Confirmation.ActualConfirmationTypeEnum.TemporaryPasswordWhilstActive:
                    return typeof(ChangeTemporaryPasswordCommitmentPage);
                case Brasalia.Core.Api.Models.Serialize.Confirmation.ActualConfirmationTypeEnum.SelectHomeClubOnReactivate:
                    return typeof(SelectHomeClubCommitmentPage);
                case Brasalia.Core.Api.Models.Serialize.Confirmation.ActualConfirmationTypeEnum.QuestionnaireWithSupportsSignup:
                    return typeof(QuestionnaireCommitmentPage);
                case Brasalia.Core.Api.Models.Serialize.Confirmation.ActualConfirmationTypeEnum.WelcomeSlidesInitial:
                    return typeof(ImageSlidesCommitmentPage);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Builds a one-item list holding a Confirm_password confirmation.
        /// </summary>
        private List<Brasalia.Core.Api.Models.Serialize.Confirmation.Index> TestConfirmations()
        {
            return new List<Brasalia.Core.Api.Models.Serialize.Confirmation.Index>
            {
                new Brasalia.Core.Api.Models.Serialize.Confirmation.Index
                {
                    Type = Brasalia.Core.Api.Models.Serialize.Confirmation.TypeEnum.Confirm_password
                },
            };
        }
        #endregion

        #region Pages
        /// <summary>
        /// Default returns a completed false; derived apps override it with their home-page
        /// navigation.
        /// </summary>
        public virtual Task<bool> ShowHomePage()
        {
            return Task.FromResult(false);
        }
        public virtual void ShowLoginPage(bool doNotShowGettingStartedPage = false)
        {
            // Default sets a StubPage root wrapped in a NavigationPage; the returned task is not
            // awaited.
            Resolver.Resolve<INavigationService>().SetRootAsync<StubPage>((Action<StubPage>)null, null, RootNavigationType.NavigationPage);
        }
        /// <summary>
        /// Default returns an already completed task, so awaiting it does no work.
        /// </summary>
        public virtual Task InitialAppSync()
        {
            return Task.FromResult(false);
        }
        /// <summary>
        /// Default reports that offline use is not permitted.
        /// </summary>
        public virtual bool CheckOfflinePermission()
        {
            return false;
        }
        /// <summary>
        /// Default returns an already completed task and shows no page.
        /// </summary>
        public virtual Task ActivateOfflinePage()
        {
            return Task.FromResult(false);
        }

        #endregion

        #region Url Open

        /// <summary>
        /// Gives the URL to each registered handler in the order ResolveAll returns them. It stops
        /// at the first handler that returns true, and returns false when there are no handlers or
        /// none accepts the URL.
        /// </summary>
        public bool HandleUrl(string url)
        {
            if (Resolver.IsRegistered<IOpenUrlHandler>())
            {
                foreach (var urlHandler in Resolver.ResolveAll<IOpenUrlHandler>())
                {
                    if (urlHandler.HandleUrl(url))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        #endregion

        #region AppLinks

        /// <summary>
        /// Wraps the incoming link in AppLinkData and passes it to the app-link service.
        /// </summary>
        protected override void OnAppLinkRequestReceived(Uri uri)
        {
            Resolver.Resolve<IAppLinkService>().OpenLink(new AppLinkData
            {
                Link = uri,
            });
        }

        #endregion

        /// <summary>
        /// Fullscreen video permits all four orientations, while the general set below permits only
        /// the two portrait ones.
        /// </summary>
        public virtual InterfaceOrientations InterfaceOrientationsForFullscreenVideoPlayback =>
            InterfaceOrientations.Portrait |
            InterfaceOrientations.PortraitUpsideDown |
            InterfaceOrientations.LandscapeLeft |
            InterfaceOrientations.LandscapeRight;
        
        public virtual InterfaceOrientations SupportedIntefaceOrientations =>
            InterfaceOrientations.Portrait |
            InterfaceOrientations.PortraitUpsideDown;
        
        public event Action OrientationChanged = () => { };
        /// <summary>
        /// Raises OrientationChanged for its subscribers.
        /// </summary>
        public void OnOrientationChanged()
        {
            OrientationChanged();
        }
        
        public event Action PushNotificationTokenRequested = () => { };
        /// <summary>
        /// False by default, so OnStart initializes the push service with false and
        /// TryRegisteringForPushNotifications does nothing.
        /// </summary>
        protected virtual bool UsePushNotifications => false;
        public virtual void OnPushNotificationTokenObtained(string deviceToken) { }
        /// <summary>
        /// Raises PushNotificationTokenRequested only when UsePushNotifications is true; the token
        /// arrives later through OnPushNotificationTokenObtained.
        /// </summary>
        public void TryRegisteringForPushNotifications()
        {
            if (!UsePushNotifications) return;
            PushNotificationTokenRequested();
        }
        
        /// <summary>
        /// Assigned in OnStart before the connectivity handler is attached, and kept for the
        /// application's lifetime.
        /// </summary>
        private ConnectivityPopup _connectionErrorPopup;
    }
}
