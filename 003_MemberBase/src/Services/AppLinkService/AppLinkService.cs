/*
 * Turns push notifications and app links into a pending page navigation. OpenLink clears the
 * public Model, Lambda, Intent and Data state. It asks HandleAuth whether the link may be
 * followed, and wraps HandleLink in a deferred handler that shows a loading popup. HandleLink
 * matches the URI fragment against route patterns, sometimes calling API controllers, and leaves a
 * page type in Model, an optional page initializer in Lambda and a navigation argument in Intent.
 * OpenLastLink runs the queued handlers only when the top page is not a StubPage, navigates or
 * shows Data's message, then clears everything. Because the state lives on this service instance,
 * a link that arrives while a StubPage is on top stays pending until OpenLastLink is called again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using App.Platform.Api;
using App.Platform.Api.Controllers.Stats;
using App.Platform.Forms.Pages;
using App.Platform.Forms.Pages.Auth;
using App.Platform.Forms.Pages.Documents;
using App.Platform.Ioc;
using App.Platform.Providers;
using App.Platform.Services;
using App.Platform.Services.Navigation;
using App.Platform.Services.PreferenceService;
using App.Platform.Services.SettingsService;
using Brasalia.Core.Api.Models.Serialize;
using Member.Base.Api;
using Member.Base.Api.Controllers;
using Member.Base.Api.Controllers.Media;
using Member.Base.Api.Controllers.Schedule;
using Member.Base.Api.Controllers.Services;
using Member.Base.Api.Controllers.Shop.Products;
using Member.Base.Api.Controllers.Users;
using Member.Base.Api.Models.Announcements;
using Member.Base.Api.Models.AnnouncementCategories;
using Member.Base.Api.Models.Appointments;
using Member.Base.Api.Models.ContentProviderProducts;
using Member.Base.Api.Models.Directories;
using Member.Base.Api.Models.Serialize;
using Member.Base.Api.Models.Serialize.ContentProviderProduct;
using Member.Base.Api.Models.Serialize.PaymentTransaction;
using Member.Base.Api.Models.Serialize.ServicePackage;
using Member.Base.Api.Models.Serialize.TimeSlot;
using Member.Base.Api.Models.Serialize.Workout;
using Member.Base.Api.Models.Trainers;
using Member.Base.Api.Models.Trainers.Show;
using Member.Base.Api.Models.Transactions;
using Member.Base.Api.Models.Workouts;
using Member.Base.Pages;
using Member.Base.Pages.Announcement;
using Member.Base.Pages.Club;
using Member.Base.Pages.Feedback;
using Member.Base.Pages.Home;
using Member.Base.Pages.Schedule;
using Member.Base.Pages.ServicePackage;
using Member.Base.Pages.Services;
using Member.Base.Pages.Settings;
using Member.Base.Pages.Shop;
using Member.Base.Pages.Trainers;
using Member.Base.Pages.Workouts;
using Xamarin.Essentials;
using Xamarin.Forms;
using Application = App.Platform.Forms.Application;
using ContentPage = App.Platform.Forms.Pages.ContentPage;
using ServiceCategoryIndex = Brasalia.Core.Api.Models.Serialize.ServiceCategory.Index;
using ContentProviderCategoryIndex = Brasalia.Core.Api.Models.Serialize.ContentProviderCategory.Index;
using AnnouncementCategoryIndex = Brasalia.Core.Api.Models.Serialize.AnnouncementCategory.Index;
using ClubLookup = Brasalia.Core.Api.Models.Serialize.Club.Lookup;
using NavigationPage = Xamarin.Forms.NavigationPage;


namespace Member.Base.Services.AppLinkService
{
    /// <summary>
    /// Registered as a singleton for the platform link-service interface, so the pending-link
    /// fields below are shared by every caller that resolves it.
    /// </summary>
    [Provides(typeof(App.Platform.Services.AppLinkService.IAppLinkService), Singleton = true)]
    public class AppLinkService : App.Platform.Services.AppLinkService.IAppLinkService
    {
        /// <summary>
        /// Page type chosen by HandleLink; OpenLastLink navigates only when this is non-null, so an
        /// unmatched route or a failed API lookup simply results in no navigation.
        /// </summary>
        public Type Model { get; private set; }
        /// <summary>
        /// Initializer handed to SetDetailPage along with Model; each route's lambda checks the
        /// page type before setting values such as ModelId, so a mismatched page is left untouched.
        /// </summary>
        public Action<ContentPage> Lambda { get; private set; }
        /// <summary>
        /// Navigation argument for the chosen page; its runtime type depends on the route (a time
        /// slot, PreviewPageIntent, ClubLookup, the shared shop intent and so on).
        /// </summary>
        public object Intent { get; private set; }
        /// <summary>
        /// Link data of the last accepted link; its Message is shown as a popup when there is no
        /// link handler to run.
        /// </summary>
        public App.Platform.Services.AppLinkService.AppLinkData Data { get; private set; }

        /// <summary>
        /// Deferred link work built by OpenLink and awaited by OpenLastLink, which clears it after
        /// one run.
        /// </summary>
        private Func<Task> _linkHandler;
        /// <summary>
        /// Deferred login queued by HandleAuth for "/apps" links carrying an identifier; invoked
        /// and cleared by OpenLastLink.
        /// </summary>
        private Func<Task> _authHandler;

        private readonly IDialogService _dialogService;
        private readonly IRuntimeSettingsService _runtimeSettingsService;

        public AppLinkService(IRuntimeSettingsService runtimeSettingsService, IDialogService dialogService)
        {
            _runtimeSettingsService = runtimeSettingsService;
            _dialogService = dialogService;
        }

        /// <summary>
        /// Records a received push without navigating: it stores the data as the last push
        /// notification and tracks a Receive event against its CommunicationId.
        /// </summary>
        public void ReceivePush(App.Platform.Services.AppLinkService.AppLinkData data)
        {
            Resolver.Resolve<IPreferencesService>().Save(AppPrefs.LAST_PUSH_NOTIFICATION, data);
            StatsController.TrackPushNotificationEvent(Brasalia.Core.Api.Models.Stats.Create.Request.TickHash.OperationNameEnum.Receive, data.CommunicationId);
        }

        /// <summary>
        /// Same bookkeeping as ReceivePush but tracks an Open event, then routes the push through
        /// OpenLink so its link or message is acted on.
        /// </summary>
        public void OpenPush(App.Platform.Services.AppLinkService.AppLinkData data)
        {
            Resolver.Resolve<IPreferencesService>().Save(AppPrefs.LAST_PUSH_NOTIFICATION, data);
            StatsController.TrackPushNotificationEvent(Brasalia.Core.Api.Models.Stats.Create.Request.TickHash.OperationNameEnum.Open, data.CommunicationId);
            OpenLink(data);
        }

        public void OpenLink(App.Platform.Services.AppLinkService.AppLinkData data)
        {
            // Everything runs inside one try, so a failure in auth checks or in the synchronous
            // part of OpenLastLink is logged instead of reaching the push or link caller.
            try
            {
                // Resets the previous link's result before deciding on this one, so a stale page
                // or intent is not reused if this link produces none.
                Data = null;
                Model = null;
                Lambda = null;
                Intent = null;

                // HandleAuth returns true only for a remembered login on a non-"/apps" link; a
                // null link with a remembered login also passes, which leaves Data set but no link
                // handler, so only the message popup can appear.
                if (HandleAuth(data.Link))
                {
                    Data = data;

                    if (data.Link != null)
                    {
                        // The handler is stored rather than run now so that the navigation waits
                        // until OpenLastLink finds a real page on top.
                        _linkHandler = async () =>
                        {
                            // The popup covers the whole HandleLink call because several routes
                            // await API requests; errors are caught inside, so the popup is hidden
                            // on both success and failure.
                            _dialogService.ShowLoadingPopup();
                            try
                            {
                                await HandleLink(data.Link);
                            }
                            catch (Exception e)
                            {
                                Resolver.Resolve<ILoggingServiceProvider>().Error(e);
                            }
                            _dialogService.HideLoadingPopup();
                        };
                    }
                }

                // Tries to act immediately; when a StubPage is on top nothing runs and the state
                // built above stays pending for a later call.
                OpenLastLink();
            }
            catch (Exception e)
            {
                Resolver.Resolve<ILoggingServiceProvider>().Error(e);
                // Hides the popup in case a failure happened after it was shown in a part of the
                // work that ran synchronously.
                _dialogService.HideLoadingPopup();
            }
        }

        /// <summary>
        /// Declared async void, so callers cannot await it, and exceptions thrown after its first
        /// await do not reach the try in OpenLink.
        /// </summary>
        public async void OpenLastLink()
        {
            var navigationService = Resolver.Resolve<INavigationService>();

            // While a StubPage is on top nothing runs and nothing is cleared, which keeps the
            // pending link for a later call.
            if (!(navigationService.TopPage is StubPage))
            {
                // The login handler's Task is not awaited, so login navigation starts and link
                // handling continues without waiting for it to finish.
                _authHandler?.Invoke();

                if (_linkHandler != null)
                {
                    // Awaited so that Model, Lambda and Intent are fully set by HandleLink before
                    // they are read below.
                    await _linkHandler.Invoke();

                    // Navigation happens only inside a flyout whose detail is a navigation page;
                    // in any other shell the computed route is discarded by the reset that
                    // follows.
                    if (Model != null &&
                        Application.Instanse?.MainPage is FlyoutPage flyoutPage &&
                        flyoutPage.Detail is NavigationPage)
                    {
                        // HomePage uses the parameterless overload because the home route sets
                        // neither Lambda nor Intent.
                        if (Model == typeof(HomePage))
                        {
                            navigationService.SetDetailPage<HomePage>();
                        }
                        else
                        {
                            navigationService.SetDetailPage<object, ContentPage>(Model, Lambda, Intent);
                        }
                    }
                }
                else if (!string.IsNullOrEmpty(Data?.Message))
                {
                    // Used only when no link handler exists, that is for an accepted notification
                    // without a link.
                    await Resolver.Resolve<IDialogService>().PushConfirmationPopup("Notification", Data.Message, null, "OK");
                }

                // Clears all state after one attempt, so each link is handled at most once, even
                // when navigation was skipped.
                Model = null;
                Lambda = null;
                Intent = null;
                Data = null;

                _linkHandler = null;
                _authHandler = null;
            }
        }

        /// <summary>
        /// Returns an empty string for a missing key; callers then TryParse it, which yields 0, and
        /// 0 is treated as "no id given".
        /// </summary>
        private string GetParam(Dictionary<string, string> dictionary, string key)
        {
            if (!dictionary.ContainsKey(key))
            {
                return string.Empty;
            }

            return dictionary[key];
        }

        /// <summary>
        /// Splits a query into key/value pairs without URL decoding. For example,
        /// "?a=1&amp;b=&amp;a=2&amp;c" gives a:"1", b:"" and c:"" (the first duplicate wins), and
        /// "x=p=q" keeps only "p". A null, empty or one-character query gives an empty dictionary.
        /// </summary>
        private Dictionary<string, string> ParseParams(string? query)
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();

            if (!string.IsNullOrEmpty(query) && query.Length > 1)
            {
                // TrimStart removes every leading '?', so "??a=1" still yields key "a".
                query = query.TrimStart('?');

                foreach (var pair in query.Split('&'))
                {
                    var tmp = pair.Split('=');

                    if (!dictionary.ContainsKey(tmp[0]))
                    {
                        dictionary.Add(tmp[0], tmp.Length > 1 ? tmp[1] : string.Empty);
                    }
                }
            }

            return dictionary;
        }

        /// <summary>
        /// Decides whether the link may be followed now. "/apps" links never are, but when they
        /// carry a non-empty identifier a login is queued. Any other link, including null, is
        /// allowed only when a RememberMe value is stored.
        /// </summary>
        private bool HandleAuth(Uri? link)
        {
            var preference = Resolver.Resolve<IBasePreferences>();

            // Exact path comparison, so "/apps/" or "/apps/x" fall through to the remembered-login
            // check.
            if (link?.AbsolutePath == "/apps")
            {
                if (ParseParams(link.Query).TryGetValue("identifier", out var identifier) && !string.IsNullOrEmpty(identifier))
                {
                    _authHandler = async () =>
                    {
                        // Resets the root to LoginPage and passes the identifier to
                        // BaseLoginPage.BackdoorLoginAsUser; the cast assumes the created page
                        // derives from BaseLoginPage.
                        await Resolver.Resolve<INavigationService>().SetRootAsync<LoginPage>(page =>
                        {
                            ((BaseLoginPage)page).BackdoorLoginAsUser(identifier);
                        });
                    };
                }
                // Returning false keeps Data unset and no link handler is built, so an "/apps"
                // link only ever triggers the queued login.
                return false;
            }
            return preference.RememberMe != null;
        }

        /// <summary>
        /// Called only with a non-null link, since OpenLink builds the handler only then. All
        /// patterns are evaluated up front and are unanchored, and the if/else chain below picks
        /// the first success, so the order of the branches decides routing. The most specific
        /// patterns are checked before the broader ones.
        /// </summary>
        private async Task HandleLink(Uri? link)
        {
            // Checked before the schedule pattern, because "#/home/schedule/occurrences/5" would
            // also match scheduleMatch with group 1 "schedule".
            var occurrenceMatch = Regex.Match(link.Fragment, "#/home/schedule/occurrences/([0-9]+)");
            // The alternatives are listed most specific first, so "schedule/timeslot" is not
            // captured as plain "schedule"; group 2 holds whatever follows an optional '?'.
            var scheduleMatch = Regex.Match(link.Fragment, "#/home/(schedule/timeslot|schedule/my_schedule|schedule/index|schedule)\\??(.*)");

            var serviceCategoryTrainers = Regex.Match(link.Fragment, "#/home/service-categories/overview/([0-9]+)/trainers");
            var serviceCategoryTrainer = Regex.Match(link.Fragment, "#/home/service-categories/overview/([0-9]+)/trainer/([0-9]+)/?(services|packages|communicate|)\\??(.*)");
            // "products/show/" is tried before "products", so for
            // ".../overview/4/products/show/12" group 2 is "products/show/" and group 3 is "12".
            var serviceCategory = Regex.Match(link.Fragment, "#/home/service-categories/overview/([0-9]+)/(services|service-packages|products/show/|products)([0-9]+)?");

            var directory = Regex.Match(link.Fragment, "#/home/(directories/overview|directories/regions|directories)/?([0-9]+|)");

            // The empty alternatives make this match any fragment starting with "#/home/settings",
            // which is why the transaction, profile, notifications and billing branches are
            // checked before it.
            var setting = Regex.Match(link.Fragment, "#/home/settings/?(permissions|notifications|connections|packages|)/?([0-9]+|)");
            var transaction = Regex.Match(link.Fragment, "#/home/settings/transactions/?([0-9]+|)");
            var profile = Regex.Match(link.Fragment, "#/home/settings/profile/(edit|password)");
            var notifications = Regex.Match(link.Fragment, "#/home/settings/product-channels/overview/([0-9]+)");
            var billing = Regex.Match(link.Fragment, "#/home/settings/billing/?(edit|billing-address|shipping-address|)");

            var video = Regex.Match(link.Fragment, "#/home/my-development/workouts/?(index/workout/|index/all|index/my|index|)([0-9]+|)/?(show|)");
            var videoCategory = Regex.Match(link.Fragment, "#/home/my-development/workout-categories/?(index/edit/|)([0-9]+)?/?(my|)");
            var announcement = Regex.Match(link.Fragment, "#/home/my-development/announcement-categories/?(overview/|)([0-9]+|)/?(announcements/index/show|announcements|)/?([0-9]+|)");

            // Every fragment starting with "#/home" matches thanks to the empty alternative, so
            // this last branch is the fallback to HomePage; a fragment without "#/home" matches
            // nothing and leaves Model null.
            var home = Regex.Match(link.Fragment, "#/home/?(cart|stopwatch|feedback|shop/merchandise|)");

            var scheme = link.Scheme == Resolver.Resolve<IConfiguration>().UrlScheme;

            if (occurrenceMatch.Success)
            {
                // A failed parse leaves 0, which still navigates to OccurrencePage with ModelId 0.
                long.TryParse(occurrenceMatch.Groups[1].Value, out var occurrence);

                Lambda = p =>
                {
                    if (p is OccurrencePage page)
                    {
                        page.ModelId = occurrence;
                    }
                };
                Model = typeof(OccurrencePage);
            }
            else if (scheduleMatch.Success)
            {
                switch (scheduleMatch.Groups[1].Value)
                {
                    case "schedule":
                    case "schedule/index":
                        // Removing "/#" turns the fragment's query into a real URI query: a link
                        // ending "/#/home/schedule?club=3" becomes ".../home/schedule?club=3",
                        // whose Query is "?club=3", which is then stripped of '?' before parsing.
                        var url = new Uri(link.AbsoluteUri.Replace("/#", ""));
                        var scheduleParams = ParseParams(url.Query.Replace("?", ""));

                        Lambda = p =>
                        {
                            if (p is BaseSchedulePage page)
                            {
                                // The lambda tests against BaseSchedulePage, so ClubSchedulePage
                                // only needs to derive from it to receive the parameters.
                                page.LoadWithParams(scheduleParams);
                            }
                        };
                        Model = typeof(ClubSchedulePage);
                        break;
                    case "schedule/my_schedule":
                        Model = typeof(MySchedulePage);
                        break;
                    case "schedule/timeslot":
                        // Group 2 is the text after the optional '?', for example
                        // "trainer_activity_id=8&since=..." for a timeslot link.
                        var query = scheduleMatch.Groups[2].Value;
                        var queryParams = ParseParams(query);

                        var trainerActivityId = GetParam(queryParams, "trainer_activity_id");
                        var rawSince = GetParam(queryParams, "since");

                        long.TryParse(trainerActivityId, out var id);
                        // A missing or unparsable "since" leaves DateTime.MinValue and a missing
                        // activity id leaves 0; the request still goes out with a window of seven
                        // days starting at since.
                        DateTime.TryParse(rawSince, out var since);

                        var request = new Api.Models.Appointments.TimeSlots.Request()
                        {
                            TrainerActivityId = id,
                            Since = since,
                            Till = since.AddDays(7),
                            ClientId = _runtimeSettingsService.LinkedClients.Current?.Id,
                        };

                        var response = await new AppointmentsController().TimeSlotsAsync(request);

                        if (response.IsSuccessStatusCode)
                        {
                            // The slot must start exactly at the requested time; if none does, or
                            // the request fails, Model stays null and no page opens.
                            var timeslot = response.TimeSlots.FirstOrDefault(x => x.Since == since);

                            if (timeslot != null)
                            {
                                Intent = timeslot;
                                Model = typeof(BookTimeslotPage);
                            }
                        }
                        break;
                }
            }
            else if (serviceCategoryTrainers.Success)
            {
                long.TryParse(serviceCategoryTrainers.Groups[1].Value, out var serviceCategoryId);

                // Stores the category as shared runtime state; TrainersPage is given no intent, so
                // the category reaches it only through this value.
                _runtimeSettingsService.ServiceCategories.Current = new ServiceCategoryIndex
                {
                    Id = serviceCategoryId,
                };

                Model = typeof(TrainersPage);
            }
            else if (serviceCategoryTrainer.Success)
            {
                long.TryParse(serviceCategoryTrainer.Groups[1].Value, out var serviceCategoryId);
                long.TryParse(serviceCategoryTrainer.Groups[2].Value, out var trainerId);

                // Group 4 is the query after the optional '?', for example "package_id=5" in
                // ".../trainer/9/packages?package_id=5".
                var query = serviceCategoryTrainer.Groups[4].Value;
                var queryParams = ParseParams(query);

                _runtimeSettingsService.ServiceCategories.Current = new ServiceCategoryIndex
                {
                    Id = serviceCategoryId,
                };

                var appointment = serviceCategoryTrainer.Groups[3].Value;

                // With no sub-route the trainer page opens by id alone; every other sub-route
                // first loads the trainer so its page can receive the full object.
                if (string.IsNullOrEmpty(appointment))
                {
                    Lambda = page =>
                    {
                        if (page is TrainerPage trainerPage)
                        {
                            trainerPage.ModelId = trainerId;
                        }
                    };
                    Model = typeof(TrainerPage);
                }
                else
                {
                    var trainer = await new TrainersController().ShowAsync(trainerId);

                    if (trainer.IsSuccessStatusCode)
                    {
                        switch (appointment)
                        {
                            case "communicate":
                                Lambda = page =>
                                {
                                    if (page is FeedbackPage feedbackPage)
                                    {
                                        feedbackPage.Trainer = trainer.Trainer;
                                    }
                                };
                                Model = typeof(FeedbackPage);
                                break;
                            case "services":
                                // A "services" link that carries a query sets no Model, so no
                                // navigation happens for it.
                                if (string.IsNullOrEmpty(query))
                                {
                                    Lambda = page =>
                                    {
                                        if (page is TrainerActivitiesPage activitiesPage)
                                        {
                                            activitiesPage.Trainer = trainer.Trainer;
                                        }
                                    };
                                    Model = typeof(TrainerActivitiesPage);
                                }
                                break;
                            case "packages":
                                // A missing package_id parses to 0, which opens the trainer's
                                // package list instead of a single package.
                                long.TryParse(GetParam(queryParams, "package_id"), out var packageId);

                                if (packageId == 0)
                                {
                                    Lambda = page =>
                                    {
                                        if (page is TrainerServicePackagesPage servicePackagesPage)
                                        {
                                            servicePackagesPage.Trainer = trainer.Trainer;
                                        }
                                    };
                                    Model = typeof(TrainerServicePackagesPage);
                                }
                                else
                                {
                                    // Lists the trainer's packages sorted by position and then
                                    // looks for the requested id; an absent id or a failed request
                                    // leaves Model null.
                                    var servicePackages = await new ServicePackagesController().IndexAsync(new Api.Models.ServicePackages.Index.Request
                                    {
                                        UnifiedFilters = new Api.Models.ServicePackages.Index.Request.UnifiedFiltersHash
                                        {
                                            TrainerId = trainerId,
                                        },
                                        UnifiedSorting = new Api.Models.ServicePackages.Index.Request.UnifiedSortingHash
                                        {
                                            Position = true,
                                        },
                                    });

                                    if (servicePackages.IsSuccessStatusCode)
                                    {
                                        var model = servicePackages.ServicePackages.FirstOrDefault(x => x.Id == packageId);

                                        if (model != null)
                                        {
                                            // A package the member already subscribes to opens the
                                            // member's own package list; otherwise the package
                                            // page gets its id and whether it can be subscribed
                                            // to.
                                            if (model.Subscribed == true)
                                            {
                                                Model = typeof(ClientServicePackagesPage);
                                            }
                                            else
                                            {
                                                Lambda = p =>
                                                {
                                                    if (p is ServicePackagePage page)
                                                    {
                                                        page.ModelId = model.Id;
                                                        page.Subscribable = model.Subscribable;
                                                    }
                                                };
                                                Model = typeof(ServicePackagePage);
                                            }
                                        }
                                    }
                                }
                                break;
                        }
                    }
                }
            }
            else if (serviceCategory.Success)
            {
                long.TryParse(serviceCategory.Groups[1].Value, out var serviceCategoryId);

                var route = serviceCategory.Groups[2].Value;

                // Set for every route in this branch, including unrecognized ones such as plain
                // "products", which then set no Model.
                _runtimeSettingsService.ServiceCategories.Current = new ServiceCategoryIndex
                {
                    Id = serviceCategoryId,
                };

                switch (route)
                {
                    case "services":
                        Model = typeof(ServicesPage);
                        break;
                    case "service-packages":
                        Model = typeof(ServicePackagesPage);
                        break;
                    case "products/show/":
                        long.TryParse(serviceCategory.Groups[3].Value, out var productId);

                        // Loads the active products in this category and searches them for the
                        // requested id, so a product outside the category or inactive yields no
                        // navigation.
                        var products = await new ContentProviderProductsController().IndexAsync(new Api.Models.ContentProviderProducts.Index.Request
                        {
                            UnifiedFilters = new Api.Models.ContentProviderProducts.Index.Request.UnifiedFiltersHash
                            {
                                Inactive = false,
                                CategoryIds = RequestHelper.NullOrArray(serviceCategoryId.ToString()),
                            }
                        });

                        if (products.IsSuccessStatusCode)
                        {
                            var item = products.ContentProviderProducts.FirstOrDefault(x => x.Id == productId);

                            if (item != null)
                            {
                                // Mutates the shared static ShopIntent and passes that same object
                                // as Intent, so other shop pages reading it see this category and
                                // item too.
                                BaseShopPage.ShopIntent.SelectedCategory = new ContentProviderCategoryIndex
                                {
                                    Id = serviceCategoryId,
                                };
                                BaseShopPage.ShopIntent.SelectedItem = item;
                                Intent = BaseShopPage.ShopIntent;
                                Model = typeof(ShopProductDetailPage);
                            }
                        }
                        break;
                }
            }
            else if (directory.Success)
            {
                var route = directory.Groups[1].Value;

                switch (route)
                {
                    case "directories/overview":
                        // Only "directories/overview" uses the id in group 2; the other two routes
                        // ignore it.
                        long.TryParse(directory.Groups[2].Value, out var directoryId);
                        var clubDirectory = await new DirectoriesController().ShowAsync(directoryId);

                        if (clubDirectory.IsSuccessStatusCode)
                        {
                            Intent = new ClubDirectoryIntent
                            {
                                SelectedClub = clubDirectory.Directory
                            };
                            Model = typeof(DirectoryClubDetails);
                        }
                        break;
                    case "directories/regions":
                        Model = typeof(DirectoryRegionsPage);
                        break;
                    case "directories":
                        Model = typeof(DirectoryClubsPage);
                        break;
                }
            }
            else if (transaction.Success)
            {
                long.TryParse(transaction.Groups[1].Value, out var transactionId);

                // No id, or an unparsable one, opens the history list instead of a receipt.
                if (transactionId == 0)
                {
                    Model = typeof(TransactionsHistoryPage);
                }
                else
                {
                    // Searches only the first 100 non-income transactions from one year before
                    // today's midnight up to today's midnight; a transaction outside that window
                    // or page is not found, and nothing opens.
                    var transactions = await new TransactionsController().MoneyAsync(new Member.Base.Api.Models.Transactions.Money.Request
                    {
                        Limit = new Api.Models.Transactions.Money.Request.LimitHash
                        {
                            Start = 0,
                            Count = 100,
                        },
                        UnifiedFilters = new Api.Models.Transactions.Money.Request.UnifiedFiltersHash
                        {
                            Since = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day).AddYears(-1),
                            Till = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day),
                            Income = false,
                        }
                    });

                    if (transactions.IsSuccessStatusCode)
                    {
                        var model = transactions.Data.FirstOrDefault(x => x.Id == transactionId);

                        if (model != null)
                        {
                            // The receipt opens in the generic preview page through its
                            // ReceiptUrl.
                            Intent = new PreviewPageIntent
                            {
                                Url = model.ReceiptUrl,
                            };
                            Model = typeof(PreviewPage);
                        }
                    }
                }
            }
            else if (profile.Success)
            {
                // The pattern admits only "edit" and "password", so both cases cover every match.
                switch (profile.Groups[1].Value)
                {
                    case "edit":
                        Model = typeof(SettingsProfilePage);
                        break;
                    case "password":
                        Model = typeof(SettingsChangePasswordPage);
                        break;
                }
            }
            else if (billing.Success)
            {
                switch (billing.Groups[1].Value)
                {
                    case "billing-address":
                        Intent = new EditBillingAddressIntent()
                        {
                            Type = EditBillingAddressIntentType.Billing,
                        };
                        Model = typeof(SettingsEditBillingAddressPage);
                        break;
                    case "shipping-address":
                        Intent = new EditBillingAddressIntent()
                        {
                            Type = EditBillingAddressIntentType.Shipping,
                        };
                        Model = typeof(SettingsEditBillingAddressPage);
                        break;
                    // Covers both "edit" and a bare ".../billing" link.
                    default:
                        Model = typeof(SettingsBillingPage);
                        break;
                }
            }
            else if (notifications.Success)
            {
                // The product-channels id is used as a shop category id, and the shop products
                // page opens with the shared ShopIntent.
                long.TryParse(notifications.Groups[1].Value, out var productCategoryId);

                BaseShopPage.ShopIntent.SelectedCategory = new ContentProviderCategoryIndex
                {
                    Id = productCategoryId,
                };

                Intent = BaseShopPage.ShopIntent;
                Model = typeof(ShopProductsPage);
            }
            else if (setting.Success)
            {
                var route = setting.Groups[1].Value;

                switch (route)
                {
                    case "connections":
                    case "notifications":
                        // Both "connections" and "notifications" open the same preferences page.
                        Model = typeof(SettingsPreferencesPage);
                        break;
                    case "permissions":
                        Model = typeof(SettingsPermissionsPage);
                        break;
                    case "packages":
                        // An id of 0 or no id opens the member's package list; any other id opens
                        // that package.
                        long.TryParse(setting.Groups[2].Value, out var packageId);

                        if (packageId == 0)
                        {
                            Model = typeof(ClientServicePackagesPage);
                        }
                        else
                        {
                            Lambda = p =>
                            {
                                if (p is ClientServicePackagePage page)
                                {
                                    page.ModelId = packageId;
                                }
                            };
                            Model = typeof(ClientServicePackagePage);
                        }
                        break;
                    // Reached by a bare "#/home/settings" link and by any other settings path the
                    // earlier branches did not claim.
                    default:
                        Model = typeof(SettingsPage);
                        break;
                }
            }
            else if (video.Success)
            {
                var route = video.Groups[1].Value;

                switch (route)
                {
                    case "index/workout/":
                        long.TryParse(video.Groups[2].Value, out var workoutId);

                        // The workout lookup may find nothing; the lambda then assigns null to the
                        // landing page's Model, and navigation still happens.
                        var workouts = await new WorkoutsController().IndexAsync(null, true);

                        if (workouts.IsSuccessStatusCode)
                        {
                            var workout = workouts.Workouts.FirstOrDefault(x => x.Id == workoutId);

                            Lambda = p =>
                            {
                                if (p is WorkoutLandingPage page)
                                {
                                    page.Model = workout;
                                }
                            };

                            Model = typeof(WorkoutLandingPage);
                        }
                        break;
                    case "index/my":
                        Lambda = p =>
                        {
                            if (p is WorkoutsPage page)
                            {
                                page.ShowPrivateWorkoutsOnly = true;
                            }
                        };
                        Model = typeof(WorkoutsPage);
                        break;
                    // Catches "index/all", "index" and a bare ".../workouts" link, opening the
                    // categories of the current club.
                    default:
                        Intent = new ClubLookup
                        {
                            Id = _runtimeSettingsService.Session.CurrentClubSettings.Id,
                        };
                        Model = typeof(WorkoutCategoriesPage);
                        break;
                }
            }
            else if (videoCategory.Success)
            {
                long.TryParse(videoCategory.Groups[2].Value, out var videoCategoryId);

                // No category id, or an unparsable one, falls back to the current club's
                // categories.
                if (videoCategoryId == 0)
                {
                    Intent = new ClubLookup
                    {
                        Id = _runtimeSettingsService.Session.CurrentClubSettings.Id,
                    };
                    Model = typeof(WorkoutCategoriesPage);
                }
                else
                {
                    var filter = videoCategory.Groups[3].Value;

                    Lambda = p =>
                    {
                        if (p is WorkoutsPage page)
                        {
                            // Group 3 is "my" only when the link ends with "/my", which limits the
                            // list to private workouts.
                            page.ShowPrivateWorkoutsOnly = filter == "my";
                        }
                    };
                    Intent = new Api.Models.Serialize.WorkoutCategory.Index
                    {
                        Id = videoCategoryId,
                    };
                    Model = typeof(WorkoutsPage);
                }
            }
            else if (announcement.Success)
            {
                var route = announcement.Groups[1].Value;

                switch (route)
                {
                    case "overview/":
                        // For ".../announcement-categories/overview/7/announcements/index/show/9",
                        // group 2 is "7", group 3 is "announcements/index/show" and group 4 is
                        // "9".
                        long.TryParse(announcement.Groups[2].Value, out var categoryId);

                        route = announcement.Groups[3].Value;

                        switch (route)
                        {
                            case "announcements/index/show":
                                long.TryParse(announcement.Groups[4].Value, out var announcementId);

                                // Lists announcements of the category and picks the requested id;
                                // a missing id, another category or a failed request leads to no
                                // navigation.
                                var announcements = await new AnnouncementsController().IndexAsync(new Member.Base.Api.Models.Announcements.Index.Request
                                {
                                    UnifiedFilters = new Member.Base.Api.Models.Announcements.Index.Request.UnifiedFiltersHash
                                    {
                                        CategoryIds = RequestHelper.NullOrArray((long?)categoryId),
                                        Kind = null,
                                    }
                                });

                                if (announcements.IsSuccessStatusCode)
                                {
                                    var foundAnnouncement = announcements.Announcements.FirstOrDefault(x => x.Id == announcementId);

                                    if (foundAnnouncement != null)
                                    {
                                        // Web announcements open with their list model; any other
                                        // kind is fetched again to get its content URL and is
                                        // shown in the preview page, with PDF sharing taken from
                                        // configuration.
                                        if (foundAnnouncement.Kind == Brasalia.Core.Api.Models.Serialize.Announcement.Index.KindEnum.Web)
                                        {
                                            Intent = foundAnnouncement;
                                            Model = typeof(AnnouncementPage);
                                        }
                                        else
                                        {
                                            var response = await new AnnouncementsController().ShowAsync(foundAnnouncement.Id);

                                            if (response.IsSuccessStatusCode)
                                            {
                                                var newModel = response.Announcement;

                                                Intent = new PreviewPageIntent
                                                {
                                                    Title = newModel?.Name,
                                                    Url = newModel?.ContentUrl,
                                                    AllowPDFSharing = Resolver.Resolve<IConfiguration>().AllowPDFSharing
                                                };
                                                Model = typeof(PreviewPage);
                                            }
                                        }
                                    }
                                }
                                break;
                            case "announcements":
                                long.TryParse(announcement.Groups[4].Value, out var index);

                                // With no trailing number the category page opens; with a number
                                // the category's announcement list opens instead.
                                if (index == 0)
                                {
                                    var categories = await new AnnouncementCategoriesController().IndexAsync(new Api.Models.AnnouncementCategories.Index.Request
                                    {
                                        UnifiedFilters = new Api.Models.AnnouncementCategories.Index.Request.UnifiedFiltersHash
                                        {
                                            IsOverallCategory = false,
                                            Disabled = false,
                                        },
                                        UnifiedSorting = new Api.Models.AnnouncementCategories.Index.Request.UnifiedSortingHash
                                        {
                                            Priority = true,
                                        },
                                    }, false);

                                    if (categories.IsSuccessStatusCode)
                                    {
                                        // FirstOrDefault may give null, and that null is still
                                        // passed as the intent.
                                        var foundCategory = categories.AnnouncementCategories.FirstOrDefault(x => x.Id == categoryId);

                                        Intent = foundCategory;
                                        Model = typeof(AnnouncementCategoryPage);
                                    }
                                }
                                else
                                {
                                    Intent = new AnnouncementCategoryIndex
                                    {
                                        Id = categoryId
                                    };
                                    Model = typeof(AnnouncementsPage);
                                }
                                break;
                        }
                        // An "overview/" link whose group 3 is empty sets no Model, so it does not
                        // navigate.
                        break;
                    default:
                        Intent = new ClubLookup
                        {
                            Id = -1
                        };
                        // Reached for a bare "announcement-categories" link, opening the category
                        // list with a club id of -1.
                        Model = typeof(AnnouncementCategoriesPage);
                        break;
                }
            }
            else if (home.Success)
            {
                switch (home.Groups[1].Value)
                {
                    case "cart":
                        // Cart and merchandise links reuse the shared static ShopIntent, so
                        // whatever selection it currently holds is carried over.
                        Intent = BaseShopPage.ShopIntent;
                        Model = typeof(CartPage);
                        break;
                    case "shop/merchandise":
                        Lambda = page =>
                        {
                            if (page is ShopCategoriesPage shopCategoriesPage)
                            {
                                shopCategoriesPage.Type = Brasalia.Core.Api.Models.Serialize.ContentProviderCategory.TypeEnum.Merchandise;
                            }
                        };
                        Intent = BaseShopPage.ShopIntent;
                        Model = typeof(ShopCategoriesPage);
                        break;
                    case "stopwatch":
                        Model = typeof(App.Platform.Forms.Pages.Stopwatch.StopwatchPage);
                        break;
                    case "feedback":
                        Model = typeof(FeedbackPage);
                        break;
                    // An empty group, for example "#/home" alone or any unmatched "#/home/..."
                    // path, routes to HomePage, which OpenLastLink opens through the parameterless
                    // overload.
                    default:
                        Model = typeof(HomePage);
                        break;
                }
            }
        }
    }
}
