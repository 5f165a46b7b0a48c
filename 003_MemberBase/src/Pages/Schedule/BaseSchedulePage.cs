/*
 * Shows a paged, week-long list of class occurrences for the signed-in member and lets them join,
 * wait, leave or cancel each one from its row. The week selector and the filter toolbar call
 * ReloadContent. LoadPageAsync resets the paging fields and calls LoadMore, which runs
 * UpdateTableViewFromTaskResult. That method sends the request built by PrepareRequestMessageAsync
 * and appends each page to Occurrences and ItemsCollection. An action on a row goes through
 * OnOccurrenceAction, which talks to the server and then refetches every loaded row from the first
 * page. LoadWithParams applies filters from a link while _isReady holds off page loads, then
 * reloads once.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Member.Base.Api.Controllers.Schedule;
using Member.Base.Api.Controllers.Services;
using Member.Base.Api.Controllers.Users;
using Member.Base.Api.Models.ActivityCategories;
using Member.Base.Api.Models.Clients;
using Member.Base.Api.Models.Occurrences;
using Member.Base.Api.Models.Occurrences.Index;
using Member.Base.Api.Models.ServiceCategories;
using Member.Base.Api.Models.Serialize.ActivityCategory;
using Member.Base.Api.Models.Serialize.Occurrence;
using Member.Base.Api.Models.Serialize.Service;
using Member.Base.Api.Models.Serialize.Trainer;
using Member.Base.Api.Models.Trainers;
using Member.Base.Cells.CollectionCells;
using Member.Base.Headers;
using Member.Base.Pages.ServicePackage;
using Member.Base.Pages.Services;
using Member.Base.Pages.Trainers;
using Member.Base.Views;
using Member.Base.Views.BottomToolbars;
using Member.Base.Views.Schedule;
using App.Platform.Api;
using App.Platform.Commands;
using App.Platform.Forms;
using App.Platform.Forms.Controls.Schedule;
using App.Platform.Forms.Helpers;
using App.Platform.Forms.Pages;
using App.Platform.Forms.Popups;
using App.Platform.Ioc;
using App.Platform.Providers;
using App.Platform.Services.SettingsService;
using App.Platform.Utils;
using App.Platform.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using App.Platform;
using Occurrence = Member.Base.Api.Models.Serialize.Occurrence.Index;
using Service = Member.Base.Api.Models.Serialize.Service.Index;
using ActivityCategory = Member.Base.Api.Models.Serialize.ActivityCategory.Index;
using Trainer = Member.Base.Api.Models.Serialize.Trainer.Index;

namespace Member.Base.Pages.Schedule
{
    [XamlRef("BaseSchedulePage")]
    public abstract class BaseSchedulePage : AsyncBaseListViewPageWithIntent<EmptyIntent, CollectionOccurrenceCell>
    {
        /// <summary>
        /// When this is set, no day header strings are put into the list; only occurrence rows are
        /// added.
        /// </summary>
        protected WeekSelector WeekSelector;

        protected override bool EnableStarButton => true;

        /// <summary>
        /// Offset sent as Limit.Start for the next request. A value of 0 makes the next non-empty
        /// response clear the list first. After each non-empty page it becomes the total loaded so
        /// far.
        /// </summary>
        int _startIndex;

        /// <summary>
        /// Turns false once the server returns an empty page, and LoadMore then refuses to run
        /// until a reset sets it back to true.
        /// </summary>
        bool _isLoadMore;

        /// <summary>
        /// Held false while LoadWithParams applies link filters, so LoadPageAsync does nothing in
        /// that window and the final reload uses the complete filter set.
        /// </summary>
        bool _isReady = true;

        /// <summary>
        /// Page size sent as Limit.Count. It is 20 for normal paging. After an action it becomes
        /// the number already loaded, so 47 loaded rows are refetched as one request with count 47
        /// and start 0.
        /// </summary>
        int _itemsCount = 20;

        public long[] DefaultLocation { get; set; }

        /// <summary>
        /// When non-null, this replaces the runtime service category setting as the service
        /// category filter in every request.
        /// </summary>
        public long[] DefaultServiceCategories { get; set; }

        protected override bool UseCollectionView => true;

        public Service Service { get; set; }

        public ActivityCategory ActivityCategory { get; set; }

        public Trainer Trainer { get; set; }

        protected Grid PageLayout { get; private set; }

        protected BoxView TopBarSeparator { get; set; }

        /// <summary>
        /// Source of the most recent index request. A response whose source is no longer this one
        /// belongs to a superseded request and is dropped.
        /// </summary>
        CancellationTokenSource _cts;

        /// <summary>
        /// SetupTopBar replaces this instance with the one it subscribes to and returns for the top
        /// bar.
        /// </summary>
        protected PeriodView PeriodView = new PeriodView();
        /// <summary>
        /// Every occurrence loaded so far across pages, in server order. Its Count sets the next
        /// start offset and the refetch size after an action, so it must be created before the
        /// first load.
        /// </summary>
        protected List<Occurrence> Occurrences;
        protected bool IsFiltersLoaded;

        /// <summary>
        /// One action view is shared by every cell. The template selector refreshes it for
        /// whichever model a cell asks about, and Locked is set on it while an action request runs.
        /// </summary>
        protected ActionView<Occurrence> OccurrenceActionView = new ActionView<Occurrence>(false);
        protected IRuntimeSettingsService RuntimeSettings;

        public BaseSchedulePage(IRuntimeSettingsService runtimeSettings)
        {
            RuntimeSettings = runtimeSettings;
        }

        protected override void SetupControls()
        {
            base.SetupControls();

            // Three rows: the top bar sized to content, the list taking the remaining height, and
            // the bottom toolbar sized to content.
            PageLayout = new Grid
            {
                RowSpacing = 0,
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition {Height = GridLength.Auto},
                    new RowDefinition {Height = GridLength.Star},
                    new RowDefinition {Height = GridLength.Auto},
                }
            };

            TopBarSeparator = new BoxView();
            TopBarSeparator.SetStyleClass("HorizontalLineMain");
            TopBarSeparator.HeightRequest = 2;
        }

        protected override void SetupLayout()
        {
            base.SetupLayout();

            // Added without a position, so it goes to row 0. The list takes row 1 and the toolbar
            // row 2.
            PageLayout.Children.Add(SetupTopBar());
            PageLayout.Children.Add(TopBarSeparator);
            PageLayout.Children.Add(SetupListView(), 0, 1);

            // SetupBottomBar normally creates the toolbar, but this row is only filled when it
            // exists.
            if (BottomToolbar != null)
            {
                PageLayout.Children.Add(BottomToolbar, 0, 2);
            }

            Content = PageLayout;
        }

        protected override void OnPageLoaded()
        {
            base.OnPageLoaded();

            // The empty view is shown only when nothing has been loaded yet.
            NothingToShowView.IsVisible = ItemsCollection.Count == 0;
        }

        protected override void SetupBottomBar()
        {
            // Changing the location or the linked client reloads at once. The trainer and activity
            // category entries open filter pages whose callbacks only store the choice; no reload
            // starts from them here. The getter lambdas let the toolbar read the current
            // selection.
            BottomToolbar = new RollersBottomToolbar().WithLocations(false, ReloadContent)
                .WithTrainers(
                    new AsyncCommand(async () =>
                    {
                        await NavigationService.NavigateToAsync<TrainerFilterPage>(page =>
                        {
                            page.Callback = trainer =>
                            {
                                Trainer = trainer;
                            };
                        });
                    }),
                    () =>
                    {
                        return Trainer;
                    }
                )
                .WithActivityCategories(
                    new AsyncCommand(async () =>
                    {
                        await NavigationService.NavigateToAsync<ActivityCategoriesFilterPage>(page =>
                        {
                            page.Callback = category =>
                            {
                                ActivityCategory = category;
                            };
                        });
                    }),
                    () => { return ActivityCategory; }
                )
                .WithLinkedClients(ReloadContent)
                .Build();
        }

        protected override void BaseContentStackLayoutOnSizeChanged(object sender, EventArgs e)
        {
            var content = Content as Layout<View>;
            if (content != null)
            {
                // Adds the heights of every child of the page layout except the activity
                // indicator, which overlays the list row. The list's requested height is then set
                // to what remains of the content height.
                var sum = content.Children.Sum(x => x != ActivityIndicator ? x.Height : 0);
                CollectionList.HeightRequest = content.Height - sum;
            }
        }

        protected virtual View SetupTopBar()
        {
            // A new period view is made on each call, and both a week change and the Today button
            // reload the list.
            PeriodView = new PeriodView();
            PeriodView.CurrentWeekChanged += (sender, week) =>
            {
                ReloadContent();
            };

            PeriodView.TodayClicked += sender =>
            {
                ReloadContent();
            };

            return PeriodView;
        }

        protected View SetupListView()
        {
            // Taps on a row's action buttons reach OnOccurrenceAction. The threshold event drives
            // paging as the user scrolls near the end.
            OccurrenceActionView.ActionRequested += OnOccurrenceAction;

            CollectionList.SelectionMode = SelectionMode.None;
            CollectionList.ItemTemplate = new TemplateSelector(
                model =>
                {
                    // Rows are stored wrapped in ElementViewModel, so the model is taken back out
                    // before the shared action view is refreshed for it.
                    model = ViewModelHelper.GetModel(model);
                    OccurrenceActionView.UpdateView(model as Occurrence);
                    return OccurrenceActionView;
                },
                model =>
                {
                    // Tapping a row outside its action view opens the occurrence page through
                    // OnItemTapped.
                    OnItemTapped(ViewModelHelper.GetModel(model));
                });
            CollectionList.RemainingItemsThresholdReached += CollectionViewOnRemainingItemsThresholdReached;
            return CollectionList;
        }

        protected override Task OnItemTapped(object item)
        {
            return NavigationService.NavigateToAsync<OccurrencePage>(page =>
            {
                // The item must be an Occurrence, since the cast has no fallback. Only its Id is
                // handed to the detail page.
                page.ModelId = ((Occurrence)item).Id;
            });
        }

        protected override void SetupEmptyView()
        {
            base.SetupEmptyView();

            if (NothingToShowView is NothingToShowView nothingToShowView)
            {
                nothingToShowView.Label.Text = Localization.SchedulePage.NoOccurrencesText;
            }

            // The activity indicator goes into row 1, over the list. This relies on PageLayout
            // having been built in SetupControls.
            CollectionList.EmptyView = EmptyView;
            PageLayout.Children.Add(ActivityIndicator, 0, 1);
        }

        /// <summary>
        /// Returns true for Cancel, Decline, Leave and LateCancel, and false for every other
        /// action, including Join and Wait.
        /// </summary>
        bool IsDestructiveAction(Api.Models.Serialize.Occurrence.Action action)
        {
            switch (action)
            {
                case Api.Models.Serialize.Occurrence.Action.Cancel:
                case Api.Models.Serialize.Occurrence.Action.Decline:
                case Api.Models.Serialize.Occurrence.Action.Leave:
                case Api.Models.Serialize.Occurrence.Action.LateCancel:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Because this is async void, any exception is caught here and logged. The catch also
        /// unlocks the action view and redraws it for the occurrence, so the row is not left stuck.
        /// </summary>
        protected async void OnOccurrenceAction(Occurrence occurrence, Api.Models.Serialize.Occurrence.Action action)
        {
            try
            {
                // Locked is cleared on every way out of this method: after a declined warning,
                // after the server result, and in the catch.
                OccurrenceActionView.Locked = true;

                // A late cancel needs explicit confirmation. Any answer other than Ok unlocks the
                // view and redraws the row, so its buttons show the unchanged state.
                if (action == Api.Models.Serialize.Occurrence.Action.LateCancel)
                {
                    // late cancel warning
                    var message = String.Format(Localization.SchedulePage.LateCancelWarning, occurrence.ServiceTitle);
                    var popUpResult = await DialogService.PushConfirmationPopup(Localization.SchedulePage.Warning, message, Localization.SchedulePage.Ok, Localization.SchedulePage.Cancel);

                    if (popUpResult != PopupResult.Ok)
                    {
                        OccurrenceActionView.Locked = false;
                        OccurrenceActionView.UpdateView(occurrence);
                        return;
                    }
                }

                // perform a command on a server
                var result = await new OccurrencesController().PerformActionAsync(
                    occurrence,
                    action,
                    Resolver.Resolve<IRuntimeSettingsService>().LinkedClients.Current
                );

                // Failure is split three ways. A credits error leads to the buy flow. A full class
                // is retried as a wait-list request. Anything else shows the server's errors.
                if (!result.Success)
                {
                    if (result.IsNotEnoughCreditsError)
                    {
                        await NotEnoughCreditsHandler(occurrence, action);
                    }
                    else if (result.Result != null && result.Result.AttendeesCountViolated)
                    {
                        // The retry is sent with the occurrence returned by the failed call, not
                        // the original. Reassigning action also makes the cancelled flag below
                        // false, because Wait is not a destructive action.
                        action = Api.Models.Serialize.Occurrence.Action.Wait;
                        result = await new OccurrencesController().PerformActionAsync(
                            result.Result,
                            action,
                            Resolver.Resolve<IRuntimeSettingsService>().LinkedClients.Current
                        );

                        if (result.Success && result.Result.IsWaiting)
                        {
                            // The alert gets two numbers. For a group size of 10 and a waiting
                            // list position of 3, the message is formatted with 10 and 13.
                            var positionInWaitListMessageNumber = result.Result.ServiceGroupSize;
                            var numberInWaitinListMessageNumber = result.Result.ServiceGroupSize + result.Result.PositionOnWaitingList;
                            var numberInWaitinListMessage = String.Format(Localization.OccurrencePage.NumberInWaitingListMessage, positionInWaitListMessageNumber, numberInWaitinListMessageNumber);
                            await DisplayAlert(Localization.OccurrencePage.AddedToWaitList, GlobalConfig.ToUpperPopUpIfConfigured(numberInWaitinListMessage), Localization.OccurrencePage.Ok);
                        }
                    }
                    else
                    {
                        await OccurrencesControllerHelpers.DisplayAlertForErrorsInOccurenceResult(this, result);
                    }
                }
                else
                {
                    // Even a successful result can carry warnings, so they are shown first. Only
                    // Join and Wait then report a successful booking for the rating prompt.
                    await OccurrencesControllerHelpers.DisplayWarningsForOccurenceResult(this, result);

                    if (action == Api.Models.Serialize.Occurrence.Action.Join || action == Api.Models.Serialize.Occurrence.Action.Wait)
                    {
                        // success dialog
                        await Resolver.Resolve<RateMe>().EventSuccessfullBooking();
                    }
                }

                OccurrenceActionView.Locked = false;

                // The list is reloaded on every path that reaches this line. The flag is true only
                // after a successful Cancel, Decline, Leave or LateCancel.
                await UpdateScheduleOccurrence(occurrence, result.Success && IsDestructiveAction(action));
            }
            catch (Exception exception)
            {
                Resolver.Resolve<ILoggingServiceProvider>().Error(exception);
                OccurrenceActionView.Locked = false;
                OccurrenceActionView.UpdateView(occurrence);
            }
        }

        /// <summary>
        /// The window is seven days from the period view's date. The end is computed before the
        /// start is clamped to now, so a past start moves forward but the end stays put. For
        /// example, a start of Monday 00:00 with now at Wednesday 10:00 sends Wednesday 10:00 to
        /// next Monday 00:00.
        /// </summary>
        protected virtual Request PrepareRequestMessageAsync()
        {
            var customDate = PeriodView.CurrentDate;

            var to = customDate.AddDays(7);
            if (customDate < Resolver.Resolve<Clock>().Now)
            {
                customDate = Resolver.Resolve<Clock>().Now;
            }

            // Paging comes from _startIndex and _itemsCount. Trainer and service category go as
            // one-element arrays or null. DefaultServiceCategories, when set, wins over the
            // runtime service category setting, and only occurrences visible on the schedule are
            // asked for.
            Request request = new Request
            {
                Limit = new Request.LimitHash
                {
                    Count = _itemsCount,
                    Start = _startIndex,
                },
                UnifiedFilters = new Request.UnifiedFiltersHash
                {
                    Since = customDate.ToUtc(),
                    Till = to.ToUtc(),
                    ServiceId = Service?.Id,
                    TrainerId = RequestHelper.NullOrArray(Trainer?.Id),
                    ActivityCategoryId = ActivityCategory?.Id,
                    Starred = ShowStarred,
                    VisibleOnSchedule = true,
                    ServiceCategoryId = DefaultServiceCategories ?? RequestHelper.NullOrArray(Resolver.Resolve<IRuntimeSettingsService>().ServiceCategories.Current?.Id),
                },
                ClientId = Resolver.Resolve<IRuntimeSettingsService>().LinkedClients.Current?.Id
            };

            // The location filter is added only when a real location is chosen. The null location
            // placeholder leaves LocationId unset, so no location filter is sent.
            if (Resolver.Resolve<IRuntimeSettingsService>().Locations.Current != Resolver.Resolve<IRuntimeSettingsService>().Locations.NullLocation)
            {
                request.UnifiedFilters.LocationId = RequestHelper.NullOrArray(Resolver.Resolve<IRuntimeSettingsService>().Locations.Current.Id);
            }

            return request;
        }

        protected override void OnAppearing()
        {
            // Only a toolbar that is a LinkedClientsBottomToolbar has its title refreshed, so the
            // selected linked client is shown again on return to the page.
            base.OnAppearing();
            (BottomToolbar as LinkedClientsBottomToolbar)?.UpdateTitleLabelText();
        }

        async Task UpdateScheduleOccurrence(Occurrence occurrence, bool cancelled)
        {
            // Refetches as many rows as are loaded, starting from the first, so edited rows show
            // the server's state and the list keeps its length. The clear happens when the new
            // first page arrives.
            _startIndex = 0;
            _itemsCount = Occurrences.Count;
            _isLoadMore = true;
            Occurrences = new List<Occurrence>();
   
            await LoadMore();
        }

        protected override async Task LoadPageAsync()
        {
            // Skipped while LoadWithParams is applying link filters. Otherwise paging restarts at
            // offset 0 with the normal page size of 20.
            if (_isReady)
            {
                _startIndex = 0;
                _itemsCount = 20;
                _isLoadMore = true;

                Occurrences = new List<Occurrence>();
                await LoadMore();
            }
        }

        /// <summary>
        /// Decides NothingToShow when no occurrence is loaded at all. Subclasses override it, and
        /// it returns false here.
        /// </summary>
        protected virtual bool ShouldShowNoOccurrencesLabel()
        {
            return false;
        }

        private async Task UpdateTableViewFromTaskResult()
        {
            try
            {
                // Cancels the previous request and keeps a local handle to the new one. The
                // comparison after the await drops this response if another call started
                // meanwhile.
                _cts?.Cancel();
                var cts = new CancellationTokenSource();
                _cts = cts;

                var request = PrepareRequestMessageAsync();

                OccurrencesController occurrencesController = new OccurrencesController();
                Response response = await occurrencesController.IndexAsync(request, cts);
                if (cts != _cts)
                {
                    return;
                }
                if (response.Occurrences?.Count > 0)
                {
                    NothingToShow = false;

                    // Only a response to a first-page request clears the list, so later pages
                    // append to it.
                    if (_startIndex == 0)
                    {
                        ItemsCollection.Clear();
                    }

                    Occurrences.AddRange(response.Occurrences);
                    // After a first page of 20, the next request starts at 20; after a second page
                    // of 20, at 40.
                    _startIndex = Occurrences.Count;
                        List<object> items = new List<object>();
                        string header = null;

                        // On iOS the new rows are appended to a copy of the current items and
                        // assigned as a new ItemsSource in one step. Other platforms add each row
                        // straight to ItemsCollection.
                        if (Device.RuntimePlatform == Device.iOS)
                        {
                            foreach (var occurrence in response.Occurrences)
                            {
                                // A header is the occurrence's club-local time in the localized
                                // header format. It is inserted when the text changes from the
                                // previous row and is not already in the list, so a day that
                                // continues from the previous page gets no second header.
                                var headerText = occurrence.OccursAt.ToClubTime().ToString(Localization.SchedulePage.HeaderFormat, Localization.Culture);

                                if (WeekSelector == null && header != headerText && !ItemsCollection.Contains(headerText))
                                {
                                    items.Add(headerText);
                                    header = headerText;
                                }

                                items.Add(new ElementViewModel(occurrence));
                            }

                            var viewmodel = ItemsCollection.ToList();
                            viewmodel.AddRange(items);

                            ItemsSource = new ObservableCollection<object>(viewmodel);
                        }
                        else
                        {
                            foreach (var occurrence in response.Occurrences)
                            {
                                var headerText = occurrence.OccursAt.ToClubTime().ToString(Localization.SchedulePage.HeaderFormat, Localization.Culture);

                                if (WeekSelector == null && header != headerText && !ItemsCollection.Contains(headerText))
                                {
                                    ItemsCollection.Add(headerText);
                                    header = headerText;
                                }

                                ItemsCollection.Add(new ElementViewModel(occurrence));
                        }
                    }
                }
                else if (response.Occurrences?.Count == 0)
                {
                    _isLoadMore = false;
                }
                else
                {
                    _isLoadMore = true;
                }

                // With nothing loaded at all, the list is cleared and the subclass hook decides
                // whether the empty message shows.
                if (Occurrences.Count == 0)
                {
                    ItemsCollection.Clear();
                    NothingToShow = ShouldShowNoOccurrencesLabel();
                }

                // The toolbar is given the total count reported by the server, not the number of
                // rows loaded.
                BottomToolbar.Update((int)response.Count);
            }
            catch (Exception e)
            {
            }
        }

        private void CollectionViewOnRemainingItemsThresholdReached(object sender, EventArgs e)
        {
            // The call is not awaited. LoadMore itself decides whether a page load actually runs.
            LoadMore();
        }
        private async Task LoadMore()
        {
            // Only one page load runs at a time, except a reload from the first page, which
            // replaces the one in flight, and none runs once paging has been stopped.
            // Threshold events that arrive while a load is busy are dropped.
            if ((IsBusy && _startIndex != 0) || !_isLoadMore)
            {
                return;
            }
                            
            // The busy flag and the indicator are reset in finally, so a failed load does not
            // block the next one.
            IsBusy = true;
            ActivityIndicator.IsVisible = true;
        
            try
            {
                await UpdateTableViewFromTaskResult();
            }
            catch
            {

            }
            finally
            {
                IsBusy = false;
                ActivityIndicator.IsVisible = false;
            }
        }

        /// <summary>
        /// Fetches the occurrence to learn its service category, then looks it up among the
        /// categories shown in the member app. If it is found, the member can choose Buy, which
        /// opens the service packages page with that category selected. Otherwise a plain
        /// cannot-join alert is shown.
        /// </summary>
        protected virtual async Task NotEnoughCreditsHandler(Occurrence occurrence, Api.Models.Serialize.Occurrence.Action action)
        {
            OccurrencesController occurrencesController = new OccurrencesController();
            var showResponse = await occurrencesController .ShowAsync(occurrence.Id);
            var serviceCategoryId = showResponse.Occurrence?.ServiceCategoryId;

            ServiceCategoriesController serviceCategoriesController = new ServiceCategoriesController();
            var response = await serviceCategoriesController.IndexAsync(
                new Api.Models.ServiceCategories.Index.Request {
                    UnifiedFilters = new Api.Models.ServiceCategories.Index.Request.UnifiedFiltersHash
                    {
                        ShowInMemberApp = true,
                    }
                }
            );

            var category = response.ServiceCategories?.FirstOrDefault(x => x.Id == serviceCategoryId);
            if (category != null)
            {
                var clientIdsErrorTitle = string.Empty;
                // The localized error for a not-enough-credits error on client_ids is preferred.
                // If the inner lookup runs and misses, TryGetValue leaves null and ??= puts in the
                // generic message.
                Localization.BookTimeslotPage.Errors.TryGetValue("client_ids", out var clientIdsErrors);
                clientIdsErrors?.TryGetValue(Brasalia.Core.Api.Models.Serialize.Error.Index.TypeEnum.NotEnoughCredits, out clientIdsErrorTitle);

                clientIdsErrorTitle ??= Localization.OccurrencePage.CantJoinMessage;
                var result = await DisplayAlert(
                    Localization.OccurrencePage.CantJoin,
                    GlobalConfig.ToUpperPopUpIfConfigured(clientIdsErrorTitle),
                    Localization.BookTimeslotPage.BuyButton,
                    Localization.OccurrencePage.Ok);

                // The result is true when the Buy button was chosen.
                if (result)
                {
                    NavigationService.SetDetailPage<ServicePackagesPage>(
                        page => { Resolver.Resolve<IRuntimeSettingsService>().ServiceCategories.Current = category; });
                }
            }
            else
            {
                await DisplayAlert(
                    Localization.OccurrencePage.CantJoin,
                    GlobalConfig.ToUpperPopUpIfConfigured(Localization.OccurrencePage.CantJoinMessage),
                    Localization.OccurrencePage.Ok);
            }
        }

        public async void LoadWithParams(Dictionary<string, string> parameters)
        {
            // An empty dictionary changes nothing and starts no reload.
            if (parameters.Count == 0)
            {
                return;
            }

            _isReady = false;

            parameters.TryGetValue("calendar_first_date", out var dateString);
            parameters.TryGetValue("location_ids[]", out var location);
            // The stored service category is cleared first, so only one supplied by the link
            // applies.
            Resolver.Resolve<IRuntimeSettingsService>().ServiceCategories.Current = null;

            var locations = Resolver.Resolve<IRuntimeSettingsService>().Locations;
            // Locations are matched by comparing each id's text with the parameter. If none
            // matches, the current location stays as it was.
            var selectedLocation = locations.All?.FirstOrDefault(x => x.Id.ToString() == location);
            if (selectedLocation != null)
            {
                locations.Current = selectedLocation;
                DefaultLocation = new[] { selectedLocation.Id };
            }

            if (dateString != null)
            {
                // The date is read as yyyy-MM-dd, treated as UTC, converted to club time, and cut
                // down to its date for the period view.
                DateTime.TryParseExact(dateString, "yyyy-MM-dd",
                    Localization.Culture, DateTimeStyles.None, out var result);
                result = DateTime.SpecifyKind(result, DateTimeKind.Utc);
                PeriodView.CurrentDate = result.ToClubTime().Date;
            }

            parameters.TryGetValue("service_category_ids[]", out var serviceCategory);
            if (!string.IsNullOrEmpty(serviceCategory))
            {
                long.TryParse(serviceCategory, out var serviceCategoryId);
                Resolver.Resolve<IRuntimeSettingsService>().ServiceCategories.Current =
                    new Brasalia.Core.Api.Models.Serialize.ServiceCategory.Index {Id = serviceCategoryId};
                DefaultServiceCategories = new[] { serviceCategoryId };
            }

            parameters.TryGetValue("trainer_ids[]", out var trainers);
            if (!string.IsNullOrEmpty(trainers))
            {
                // The trainer is looked up among enabled trainers at the current location, and the
                // service category if set, so the full trainer object is stored. It is set only
                // when the call succeeds.
                long.TryParse(trainers, out var trainerId);

                var request = new Api.Models.Trainers.Index.Request {
                    UnifiedFilters =
                        new Api.Models.Trainers.Index.Request.UnifiedFiltersHash {
                            LocationIds = locations.Current.Id,
                            Disabled = false,
                            ServiceCategoryId = RequestHelper.NullOrArray(Resolver.Resolve<IRuntimeSettingsService>().ServiceCategories.Current?.Id)
                        }
                    };
                TrainersController trainersController = new TrainersController();
                var response = await trainersController.IndexAsync(request);
                if (response.IsSuccessStatusCode)
                {
                    Trainer = response.Trainers?.FirstOrDefault(x => x.Id == trainerId);
                }
            }

            parameters.TryGetValue("service_ids[]", out var service);
            if (!string.IsNullOrEmpty(service))
            {
                long.TryParse(service, out var serviceId);
                // Only the id is filled in, which is all the request uses.
                Service = new Service
                {
                    Id = serviceId
                };
            }

            parameters.TryGetValue("activity_categories_ids[]", out var activityCategory);
            if (!string.IsNullOrEmpty(activityCategory))
            {
                long.TryParse(activityCategory, out var activityCategoryId);

                // All activity categories are fetched with empty filters and matched by id.
                var request = new Api.Models.ActivityCategories.Index.Request {
                    UnifiedFilters = new Api.Models.ActivityCategories.Index.Request.UnifiedFiltersHash {
                        }
                    };
                ActivityCategoriesController activityCategoriesController = new ActivityCategoriesController();
                var response = await activityCategoriesController.IndexAsync(request);
                if(response.IsSuccessStatusCode)
                {
                    ActivityCategory = response.ActivityCategories?.FirstOrDefault(x => x.Id == activityCategoryId);
                }
            }

            // Loading is allowed again before the reload below, so ReloadContent can load the
            // first page.
            _isReady = true;
                        
            // The page takes the filters from the link as it takes an intent's (a page with filter
            // lists of its own fills them from DefaultLocation, DefaultServiceCategories and Trainer),
            // the toolbar is refreshed with them, and then the list is loaded once from the first page.
            OnIntentSet();
            BottomToolbar?.Update();
            ReloadContent();
        }

        /// <summary>
        /// Strings in the list are day headers and use the text header template. Every other item
        /// is an occurrence row.
        /// </summary>
        public class TemplateSelector : DataTemplateSelector
        {
            public DataTemplate OccurrenceTemplate { get; set; }
            public DataTemplate HeaderTemplate { get; set; } = new DataTemplate(typeof(CollectionTextHeader));

            public TemplateSelector(Func<object, View> actionViewForModel, Action<object> actionViewTapped)
            {
                OccurrenceTemplate = new DataTemplate(() =>
                {
                    // Each cell is resolved fresh and given both delegates, so every row asks the
                    // page for its action view and reports taps back to it.
                    var cell = Resolver.Resolve<CollectionOccurrenceCell>();
                    cell.ActionViewForModel = actionViewForModel;
                    cell.ActionViewTapped = actionViewTapped;
                    return cell;
                });
            }

            protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
            {
                if (item is string)
                {
                    return HeaderTemplate;
                }

                return OccurrenceTemplate;
            }
        }
    }
}
