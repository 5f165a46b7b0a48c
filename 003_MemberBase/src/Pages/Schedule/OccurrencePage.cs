/*
 * Shows one scheduled occurrence, requested by ModelId, with its service image or livestream, its
 * time, location, duration and description, and a row of booking actions. SetupControls builds the
 * controls and subscribes to the app's minimize and maximize events, and SetupLayout places them
 * in a three-row grid. LoadPageAsync fetches the occurrence and then its service, and OnPageLoaded
 * fills the labels, picks the livestream presentation and rebuilds the booked-spot row. Actions
 * raised by ActionView go to PerformAction, which can confirm, precheck, open a room map or fall
 * back to a waitlist before calling ReloadContent. The minimize and maximize handlers share Model
 * and _lockedTime to count down the time until booking opens while the app was in the background.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using App.Platform;
using App.Platform.Commands;
using App.Platform.Extensions;
using App.Platform.Forms;
using App.Platform.Forms.Controls;
using App.Platform.Forms.Helpers;
using App.Platform.Forms.Pages;
using App.Platform.Forms.Popups;
using App.Platform.Ioc;
using App.Platform.Providers;
using App.Platform.Services.LauncherService;
using App.Platform.Services.SettingsService;
using App.Platform.Utils;
using Brasalia.Core.Api.Models.Serialize.ServiceCategory;
using Member.Base.Api.Controllers.Schedule;
using Member.Base.Api.Controllers.Services;
using Member.Base.Api.Controllers.Tags;
using Member.Base.Api.Models.Occurrences.RoomMap;
using Member.Base.Api.Models.Occurrences.Show;
using Member.Base.Api.Models.Serialize.Occurrence;
using Member.Base.Api.Models.Serialize.Service;
using Member.Base.Pages.ServicePackage;
using Member.Base.Views.Schedule;
using Xamarin.Essentials;
using Xamarin.Forms;
using Action = Member.Base.Api.Models.Serialize.Occurrence.Action;

namespace Member.Base.Pages.Schedule
{
    [Provides(typeof(OccurrencePage))]
    public class OccurrencePage : AsyncContentPageWithIntent<EmptyIntent>
    {
        /// <summary>
        /// Three rows: the 16:9 media area, the scrolling details, and the action buttons. It is
        /// kept in a property so OnPageLoaded can remove the livestream button or the video view
        /// from it.
        /// </summary>
        protected Grid PageLayout { get; set; }
        /// <summary>
        /// Starts fully transparent and is only shown by the fade-in animation in OnPageLoaded.
        /// </summary>
        protected EmbeddedVideoWebView VideoView { get; set; }
        protected ExtendedButton LivestreamButton { get; set; }
        /// <summary>
        /// Renders the buttons for the occurrence's available actions and raises ActionRequested
        /// with the occurrence and the chosen action.
        /// </summary>
        protected ActionView<Form> ActionView { get; set; }
        protected CircleImage Image { get; set; }
        protected Label TimeLabel { get; set; }
        protected Label ServiceTitleLabel { get; set; }
        protected Label LocationLabel { get; set; }
        protected Label ServiceDurationLabel { get; set; }
        protected Label ServiceDescriptionLabel { get; set; }
        protected Label TrainerLabel { get; set; }
        protected StackLayout DescriptionStack { get; set; }
        /// <summary>
        /// The occurrence returned by LoadPageAsync. When it is null, OnPageLoaded returns early
        /// after hiding the activity indicator.
        /// </summary>
        protected Form Model { get; set; }
        /// <summary>
        /// The service behind Model, fetched by Model.ServiceId. It supplies the cover image and
        /// the star state, and the star command ignores taps while it is null.
        /// </summary>
        private Show Service { get; set; }
        
        /// <summary>
        /// Set by the minimize handler and cleared on appearing and on maximize. The delayed check
        /// in OnDisappearing reads it to decide whether to unsubscribe from the app events.
        /// </summary>
        private bool _isMinimized;
        /// <summary>
        /// UTC time of the last minimize. OnApplicationMaximized subtracts it from the current time
        /// to find how long the app was in the background.
        /// </summary>
        private DateTime _lockedTime;
        private Label _durationSizeLabel;
        /// <summary>
        /// The current "booked on" row. It is kept so each OnPageLoaded can remove the previous row
        /// before adding a new one.
        /// </summary>
        private StackLayout _spotView;
        /// <summary>
        /// Id of the occurrence to request. It must be set before the page loads.
        /// </summary>
        public long ModelId { get; set; }
        public long ActivityCategoryId { get; set; }

        protected override void SetupControls()
        {
            base.SetupControls();
           
            // Opacity 0 keeps the video invisible until a livestream is chosen and faded in.
            VideoView = new EmbeddedVideoWebView() {Opacity = 0};
            
            ActionView = new ActionView<Form>(true);
            // Every action the user picks is routed to PerformAction. OnPageLoaded may add a
            // second handler for the room-map case.
            ActionView.ActionRequested += PerformAction;
            ActionView.UpdateTranslations(ActionView<Form>.FullTranslations);
            
            TrainerLabel = new Label();
            _durationSizeLabel = new Label();
            NavigableElementHelper.SetStyleClass(_durationSizeLabel, "ScrollerStackLayoutLabel");
            ServiceDurationLabel = new Label();
            ServiceDescriptionLabel = new Label();
            NavigableElementHelper.SetStyleClass(ServiceDescriptionLabel, "ScrollerStackLayoutLabel");
            
            Image = new CircleImage()
            {
                Aspect = Aspect.AspectFill
            };
            // Starts with the club's default trainer cover. OnPageLoaded replaces it with the
            // service image. When no club settings exist, null is passed.
            Image.SourceFromCache(Resolver.Resolve<IRuntimeSettingsService>().Session.CurrentClubSettings?.TrainerDefaultCoverWallUrl);
            
            // Hidden by opacity until the generic-livestream branch fades it in.
            LivestreamButton = new ExtendedButton() {Opacity = 0, CornerRadius = 0, Text = "  JOIN SESSION  "};
            NavigableElementHelper.SetStyleClass(LivestreamButton, "LivestreamButton");
            
            TimeLabel = new Label();
            ServiceTitleLabel = new Label();
            LocationLabel = new Label();
            // Header block for time, title, location and trainer. The booked-spot row is appended
            // to it later.
            DescriptionStack = new StackLayout()
            {
                Children =
                {
                    TimeLabel,
                    ServiceTitleLabel,
                    LocationLabel,
                    TrainerLabel,
                }
            };
            
            // These subscriptions are only removed in the delayed callback in OnDisappearing, and
            // only when the app was not minimized at that moment.
            Resolver.Resolve<App.Platform.Forms.Application>().OnApplicationMinimized += OnApplicationMinimized;
            Resolver.Resolve<App.Platform.Forms.Application>().OnApplicationMaximized += OnApplicationMaximized;
        }

        protected override void SetupLayout()
        {
            var page = DeviceDisplay.MainDisplayInfo;
            // Height of the media row for a 16:9 frame across the screen width in
            // device-independent units. For example, 1080 px at density 3 gives 360 units, then
            // 360 / 16 * 9 = 202.5.
            var ratio = page.Width / page.Density / 16 * 9;
            
            PageLayout = new Grid()
            {
                RowDefinitions = new RowDefinitionCollection()
                {
                    new RowDefinition() {Height = ratio},
                    new RowDefinition() {Height = GridLength.Star},
                    new RowDefinition() {Height = GridLength.Auto},
                }
            };

            // The image, the button and the video share row 0. Children added later draw on top,
            // so the video covers the other two when it is shown.
            PageLayout.Children.Add(Image);
            PageLayout.Children.Add(LivestreamButton);
            PageLayout.Children.Add(VideoView);

            var scrollView = new StackLayout()
            {
                StyleClass = new [] { "StackLayoutLabelsLayout" },
                Children =
                {
                    DescriptionStack,
                    new ContentView { StyleClass = new [] { "Separator" } },
                    new ScrollView
                    {
                        Content = new StackLayout
                        {
                            StyleClass = new [] { "ScrollerStackLayout" },
                            Children =
                            {
                                _durationSizeLabel,
                                ServiceDescriptionLabel
                            }
                        }
                    }
                }
            };

            // The details take the star row, so they fill whatever height the media row and the
            // auto-sized action row leave.
            PageLayout.Children.Add(scrollView, 0, 1);
            PageLayout.Children.Add(ActionView, 0, 2);
            
            PageLayout.Children.Add(ActivityIndicator);
            // Spanning all three rows lets the indicator overlay the whole page while loading.
            Grid.SetRowSpan(ActivityIndicator, 3);
            
            Content = PageLayout;
        }

        protected override void SetupToolbar()
        {
            base.SetupToolbar();

            ToolbarStarButton = new Button();
            NavigableElementHelper.SetStyleClass(ToolbarStarButton, "ToolbarLayoutButtonEmptyToolbarStarButton");

            // The star button is wrapped so the star request can be awaited through the loading
            // layout.
            var toolbarStarButtonLoading = new LoadingStackLayout() { Children = { ToolbarStarButton } };

            ToolbarStarButton.Command = new AsyncCommand(async () =>
            {
                if (Service == null)
                {
                    return;
                }

                // The flag flips locally before the request is sent. The icon style changes only
                // when the response reports success.
                Service.Starred = !Service.Starred;

                var response = await toolbarStarButtonLoading.WaitFor(new StarsController().StarService(Service.Id, Service.Starred));

                if (response.IsSuccessStatusCode)
                {
                    ToolbarStarButton.StyleClass = new[]
                    {
                        Service.Starred ? "ToolbarLayoutButtonFilledToolbarStarButton" : "ToolbarLayoutButtonEmptyToolbarStarButton"
                    };
                }
            });
            
            ToolbarElements.Add(toolbarStarButtonLoading);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Clears any stale flag so the delayed check in OnDisappearing only sees a minimize
            // that happens after this point.
            _isMinimized = false;
        }

        /// <summary>
        /// The requests run in sequence because the service request needs the ServiceId from the
        /// occurrence.
        /// </summary>
        protected override async Task LoadPageAsync()
        {
            // Hidden again at the start of OnPageLoaded.
            ActivityIndicator.IsVisible = true;
            
            // The request is scoped to the currently linked client. The id is null when there is
            // no linked client or none is current.
            var result = await new OccurrencesController().ShowAsync
            (
                id: ModelId,
                request: new Member.Base.Api.Models.Occurrences.Show.Request 
                {
                    ClientId = Resolver.Resolve<IRuntimeSettingsService>().LinkedClients?.Current?.Id,
                }, 
                cts: GenerateCts()
            );
            Model = result.Occurrence;

            // With no occurrence, the service is not requested and Service keeps its previous
            // value.
            if (Model == null)
            {
                return;
            }
            
            var serviceResult = await new ServicesController().ShowAsync(id: Model.ServiceId, cts: GenerateCts());
            Service = serviceResult.Service;
        }

        protected override void OnPageLoaded()
        {
            ActivityIndicator.IsVisible = false;
            
            if (Model == null)
            {
                return;
            }

            // Past occurrences cannot be acted on, so the whole action row is hidden.
            if (Model?.IsPast ?? false)
            {
                ActionView.IsVisible = false;
            }

            TimeLabel.Text = Model.OccursAt.ToClubTime().ToString(Localization.OccurrencePage.TimeLabelFormat, Localization.Culture);
            ServiceTitleLabel.Text = Model.ServiceTitle;
            // Shows just the location name when the sub-location has the same name, and otherwise
            // adds the sub-location in parentheses.
            LocationLabel.Text = Model.LocationName == Model.SubLocationName ? $"at {Model.LocationName}" : $"at {Model.LocationName} ({Model.SubLocationName})";
            ServiceDurationLabel.Text = string.Format(Localization.OccurrencePage.DurationLabelFormat, Model.Duration.TotalMinutes);
            ServiceDescriptionLabel.Text = Model.ServiceDescription;

            // Lets the action row rebuild its buttons from the occurrence's current state.
            ActionView.UpdateView(Model);

            // A livestream is shown only to a joined member with a stream URL. YouTube with an id
            // and Vimeo are embedded, and any other origin gets a button that opens the URL
            // outside the page.
            if (Model.IsJoined && Model.LivestreamUrl != null)
            {
                if (Model.LivestreamOrigin == "youtube" && Model.LivestreamYoutubeId != null)
                {
                    // The embedded video replaces the join button in the media row.
                    PageLayout.Children.Remove(LivestreamButton);
                    
                    // Loads the YouTube embed page for the video id with inline playback and
                    // autoplay options.
                    VideoView.Source = "https://www.youtube.com/embed/" + Model.LivestreamYoutubeId + "?modestbranding=1&playsinline=1&autoplay=1&showinfo=0&rel=0&fs=1";
                    
                    // Fades the opacity from 0 to 1 over 1500 ms, updating every 16 ms.
                    VideoView.Animate("opacityAnimation", d =>
                    {
                        VideoView.Opacity = d;
                    }, 16, 1500);
                }
                else if (Model.LivestreamOrigin == "vimeo")
                {
                    PageLayout.Children.Remove(LivestreamButton);
                    
                    // Vimeo is embedded through generated HTML, with the stream URL as the base
                    // URL so relative references resolve against it.
                    VideoView.Source = new HtmlWebViewSource()
                    {
                        Html = VideoNetworks.EmbedVideoCode(Model.LivestreamUrl ?? ""), BaseUrl = Model.LivestreamUrl
                    };
                    
                    VideoView.Animate("opacityAnimation", d =>
                    {
                        VideoView.Opacity = d;
                    }, 16, 1500);
                }
                else
                {
                    PageLayout.Children.Remove(VideoView);

                    // The button hands the URL to the launcher service to open outside the page.
                    LivestreamButton.Command = new Command(async () =>
                    {
                        await Resolver.Resolve<ILauncherService>().TryOpenAsync(Model.LivestreamUrl);
                    });
                    
                    VideoView.Animate("opacityAnimation", d =>
                    {
                        VideoView.Opacity = d;
                    }, 16, 1500);
                    
                    LivestreamButton.Animate("opacityAnimation", d =>
                    {
                        LivestreamButton.Opacity = d;
                    }, 16, 1500);
                }
            }
            
            // Swaps the default cover for the service's image. A null Service passes null.
            Image.SourceFromCache(Service?.ServiceImageUrl);

            // Formats the time with the progressive date pattern and strips every period from the
            // result.
            TimeLabel.Text = Model.OccursAt.ToClubTime().ToString(Localization.ProgressiveOccurrenceDatePattern, Localization.Culture).Replace(".", string.Empty);
            ServiceTitleLabel.Text = Model.ServiceTitle;
            // Same rule as above, but with the localized "at" word as the prefix.
            LocationLabel.Text = Localization.OccurrencePage.At + " " +
                                 (Model.LocationName == Model.SubLocationName
                                     ? $"{Model.LocationName}"
                                     : $"{Model.LocationName} ({Model.SubLocationName})");
            
            // Builds text such as "1 Hour 30 Mins " from DurationInHours 1 and DurationInMinutes
            // 30, using localized words. The plural hours word is used only above 1. With
            // ShowFreeSpaces and a group size of 12, it appends "| 12 Attendees". With zero hours,
            // zero minutes and no free spaces, the text is empty.
            var durationLabel = string.Empty;

            if (Model.DurationInHours > 0)
            {
                var hoursWord = Model.DurationInHours > 1 ? Localization.ServicePage.Hours : Localization.ServicePage.Hour;
                durationLabel += $"{Model.DurationInHours} {hoursWord} ";
            }

            if (Model.DurationInMinutes > 0)
            {
                durationLabel += $"{Model.DurationInMinutes} {Localization.ServicePage.Mins} ";
            }

            if (Model.ShowFreeSpaces)
            {
                durationLabel += $"| {Model.ServiceGroupSize} {Localization.ServicePage.Attendees}";

                // The trainer line is filled only when free spaces are shown.
                TrainerLabel.Text = Localization.OccurrencePage.With + " " + Model.TrainerName;
            }

            _durationSizeLabel.Text = durationLabel;
            // Adds the bold style to the label's base style class.
            _durationSizeLabel.StyleClass = new[] { "ScrollerStackLayoutLabel", "ProgressiveBold" };

            ServiceDescriptionLabel.Text = Model.ServiceDescription;

            // Syncs the star icon with the freshly loaded service.
            if (ToolbarStarButton != null && Service != null)
            {
                ToolbarStarButton.StyleClass = new[]
                {
                    Service.Starred ? "ToolbarLayoutButtonFilledToolbarStarButton" : "ToolbarLayoutButtonEmptyToolbarStarButton"
                };
            }
            
            // This page can load many times (after actions, for example), so the previous spot row
            // and handler are removed first. Otherwise the row would be duplicated and the handler
            // would fire once for each load. Removing a handler that is not subscribed has no
            // effect.
            if (_spotView != null)
            {
                DescriptionStack.Children.Remove(_spotView);
            }
            ActionView.ActionRequested -= OnSpotViewActionRequested;

            // The spot row appears only for joined members of an occurrence that uses a room map.
            if (Model.WithRoomMap && Model.IsJoined)
            {
                var spotView = new StackLayout()
                {
                    HorizontalOptions = LayoutOptions.Center,
                    Spacing = 0,
                    Orientation = StackOrientation.Horizontal,
                    Children =
                    {
                        new ExtendedLabel()
                        {
                            // The row reads "Booked on" followed by the tappable spot label.
                            Text = "Booked on ",
                            FontSize = 14,
                        },
                        new ExtendedLabel()
                        {
                            StyleClass
                                = new[] { "BookOnLabel" },
                            Text
                                = "Bike " + Model.RoomMapSpotNumber,
                            FontSize = 14,
                            GestureRecognizers =
                            {
                                new TapGestureRecognizer { 
                                    // Tapping the spot fetches the room map and opens
                                    // ShowRoomMapPage with the current spot preselected. A spot
                                    // chosen there is written back into Model.RoomMapSpotId.
                                    // Nothing happens if the room map returns no occurrence.
                                    Command =
                                        new Command(
                                            async () =>
                                            {
                                                var roomMapResult = await new OccurrencesController().RoomMapAsync(
                                                    Model.Id);
                                                if (roomMapResult.Occurrence !=
                                                    null)
                                                {
                                                    await NavigationService
                                                        .NavigateToAsync<
                                                            ShowRoomMapPage
                                                        >(
                                                            page =>
                                                            {
                                                                page.Model
                                                                    =
                                                                    roomMapResult
                                                                        .Occurrence;
                                                                page.OccursAt
                                                                    =
                                                                    Model
                                                                        .OccursAt;
                                                                page.ServiceTitle
                                                                    =
                                                                    Model
                                                                        .ServiceTitle;
                                                                page.SpotSelectedAction
                                                                    =
                                                                    spotId =>
                                                                        Model.RoomMapSpotId
                                                                            =
                                                                            spotId;
                                                                page.SelectedSpotId
                                                                    =
                                                                    Model
                                                                        .RoomMapSpotId;
                                                            }
                                                            , true);
                                                }
                                            })
                                }
                            }
                        }
                    }
                };

                // Kept so the next OnPageLoaded, or an action, can remove or hide this row.
                _spotView = spotView;
                DescriptionStack.Children.Add(spotView);
                
                // Any action raised while the spot row exists also hides the row and reloads the
                // page, alongside PerformAction.
                ActionView.ActionRequested += OnSpotViewActionRequested;
            }
        }

        /// <summary>
        /// Hides the spot row at once so a stale spot is not shown while the page data is fetched
        /// again. It runs alongside PerformAction, since both handle ActionRequested.
        /// </summary>
        private async void OnSpotViewActionRequested(Form form, Action action)
        {
            if (_spotView != null)
            {
                _spotView.IsVisible = false;
            }
            await LoadPageAsync();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            
            // The check runs once, 500 ms after the page disappears, so a minimize event that
            // arrives just after disappearing can set _isMinimized first. In that case the
            // handlers stay subscribed for the return to the foreground. Returning false stops the
            // timer after this single run.
            Device.StartTimer(TimeSpan.FromMilliseconds(500), () =>
            {
                if (!_isMinimized)
                {
                    Resolver.Resolve<App.Platform.Forms.Application>().OnApplicationMinimized -= OnApplicationMinimized;
                    Resolver.Resolve<App.Platform.Forms.Application>().OnApplicationMaximized -= OnApplicationMaximized;
                }
                
                return false;
            });
        }

        private void OnApplicationMinimized()
        {
            // Records when the app went to the background so the booking countdown can be advanced
            // on return.
            _isMinimized = true;
            
            ActionView?.Dispose();
            
            _lockedTime = DateTime.UtcNow;
        }

        private void OnApplicationMaximized()
        {
            _isMinimized = false;

            if (Model == null)
            {
                return;
            }

            var deltaTime = DateTime.UtcNow - _lockedTime;

            // Checked before the subtraction, so an occurrence whose booking was already open is
            // left untouched.
            var bookingWasClosed = Model.SecondsUntilBookingOpen > 0;

            if (bookingWasClosed)
            {
                // Example: 600 seconds left and 650 seconds in the background gives -50, so the
                // next step opens booking. With 300 seconds in the background, 300 seconds remain
                // and nothing else changes.
                Model.SecondsUntilBookingOpen -= (int)deltaTime.TotalSeconds;
            }

            // When the countdown ran out in the background, the advance-booking restriction is
            // cleared, the countdown is set to -1 and Join is added to the actions without asking
            // the server.
            if (bookingWasClosed && Model.SecondsUntilBookingOpen <= 0)
            {
                Model.RestrictToBookInAdvanceTimeInHours = null;
                Model.SecondsUntilBookingOpen = -1;
                Model.Actions?.Add(Action.Join);
            }
            
            // Redraws the action row from the possibly updated model.
            ActionView?.UpdateView(Model);
        }
        
        /// <summary>
        /// Handles one requested action. It can confirm a late cancel, precheck and pick a spot for
        /// room-map joins, and send the action. If the class is full, it retries as a waitlist
        /// request. Every path that finishes unlocks the action row, and every path except the
        /// declined confirmation calls ReloadContent.
        /// </summary>
        protected async void PerformAction(Form occurrence, Action action)
        {
            try
            {
                // Lock the Action View to protect unwanted request spam.
                ActionView.Locked = true;

                if (action == Action.LateCancel)
                {
                    // A late cancel needs explicit confirmation. Any popup result other than
                    // positive restores the row and stops.
                    var message = string.Format(Localization.SchedulePage.LateCancelWarning, occurrence.ServiceTitle);

                    if (await DialogService.PushConfirmationPopup(Localization.OccurrencePage.Warning, message, Localization.SettingsEditBillingAddressPage.Ok, Localization.OccurrencePage.Cancel) != PopupResult.Positive)
                    {
                        ActionView.Locked = false;
                        ActionView.UpdateView(occurrence);
                        return;
                    }
                }
                
                // Joining a room-map occurrence first checks eligibility with a precheck action,
                // so the member is not sent to pick a spot for a booking that would fail.
                if (action == Action.Join && Model.WithRoomMap)
                {
                    var preCheckResult = await new OccurrencesController()
                        .PerformActionAsync(occurrence, Action.Precheck,
                            Resolver.Resolve<IRuntimeSettingsService>()
                                .LinkedClients
                                .Current);
                    if (!preCheckResult.Success)
                    {
                        // A credits failure offers to buy a package, and other failures show the
                        // server's errors.
                        if (preCheckResult.IsNotEnoughCreditsError)
                        {
                            await NotEnoughCreditsHandler(action);
                        }
                        else
                        {
                            await OccurrencesControllerHelpers.DisplayAlertForErrorsInOccurenceResult(this, preCheckResult);
                        }
                        ActionView.Locked = false;
                        return;
                    }

                    var roomMapResult =
                        await new OccurrencesController().RoomMapAsync(occurrence.Id);
                    if (roomMapResult.Occurrence != null)
                    {
                        // The room map page returns a bool result. False (the member backed out)
                        // unlocks the row, reloads and skips the join. If the room map has no
                        // occurrence, the join goes ahead without a spot being picked.
                        if (!await (await NavigationService
                                .NavigateToAsync<RoomMapPage>(page =>
                                {
                                    page.Model = roomMapResult
                                        .Occurrence;
                                    page.OccursAt =
                                        occurrence.OccursAt;
                                    page.ServiceTitle =
                                        occurrence.ServiceTitle;
                                    // The chosen spot is written into the occurrence object that
                                    // the join request below sends.
                                    page.SpotSelectedAction =
                                        spotId => occurrence
                                            .RoomMapSpotId =
                                            spotId;
                                }, true))
                            .WaitForResult<bool>())
                        {
                            ActionView.Locked = false;
                            ReloadContent();
                            return;
                        }
                    }
                }

                // Sends the requested action for the current linked client.
                var response = await new OccurrencesController()
                    .PerformActionAsync(occurrence, action,
                        Resolver
                            .Resolve<IRuntimeSettingsService>()
                            .LinkedClients.Current);
                if (!response.Success)
                {
                    if (response.IsNotEnoughCreditsError)
                    {
                        await NotEnoughCreditsHandler(action);
                    }
                    else if (response.Result?.AttendeesCountViolated ==
                             true)
                    {
                        response = await new OccurrencesController()
                            .PerformActionAsync(response.Result,
                                Action.Wait,
                                Resolver.Resolve<IRuntimeSettingsService>()
                                    .LinkedClients.Current);

                        if (response.Success && response.Result.IsWaiting)
                        {
                            var classSize = response.Result
                                .ServiceGroupSize;
                            // The displayed position counts the class size plus the waitlist
                            // position. For example, a group size of 10 and position 2 gives 12.
                            var waitlistPosition = response.Result
                                .ServiceGroupSize +
                                                   response.Result
                                                       .PositionOnWaitingList;

                            var text = string.Format(
                                Localization.OccurrencePage
                                    .NumberInWaitingListMessage,
                                classSize, waitlistPosition);
                            await DisplayAlert(
                                Localization.OccurrencePage
                                    .AddedToWaitList,
                                GlobalConfig.ToUpperPopUpIfConfigured(
                                    text),
                                Localization.OccurrencePage.Ok);
                        }
                    }
                    else
                    {
                        await OccurrencesControllerHelpers.DisplayAlertForErrorsInOccurenceResult(this, response);
                    }
                }
                else
                {
                    // Even a successful action may carry warnings, which are shown before
                    // continuing.
                    await OccurrencesControllerHelpers.DisplayWarningsForOccurenceResult(this, response);

                    if (action == Action.Join || action == Action.Wait)
                    {
                        // Only bookings (joining or waiting) are reported to the rating prompt.
                        await Resolver.Resolve<RateMe>().EventSuccessfullBooking();
                    }
                }

                // Unlock the Action View to protect unwanted request spam.
                ActionView.Locked = false;

                ReloadContent();
            }
            catch (Exception ex)
            {
                // Any exception is logged and the row is unlocked and reloaded, so the page is
                // never left locked.
                Resolver.Resolve<ILoggingServiceProvider>().Error(ex);
                ActionView.Locked = false;
                ReloadContent();
            }
        }
        
        /// <summary>
        /// Handles a not-enough-credits failure. It looks up the occurrence's service category
        /// among the categories shown in the member app, and if it is found, offers a Buy button
        /// that opens the packages page for this service. Without a matching category, only a plain
        /// alert is shown.
        /// </summary>
        protected virtual async Task NotEnoughCreditsHandler(Action action)
        {
            var serviceCategory = await new ServiceCategoriesController().IndexAsync(new Member.Base.Api.Models.ServiceCategories.Index.Request
            {
                UnifiedFilters = new Member.Base.Api.Models.ServiceCategories.Index.Request.UnifiedFiltersHash
                {
                    ShowInMemberApp = true,
                },
            });
            var category = serviceCategory.ServiceCategories?.FirstOrDefault(x => x.Id == Model.ServiceCategoryId);

            if (category != null)
            {
                var notEnoughMessage = string.Empty;

                // Looks up a localized message from the booking error table, under the client-ids
                // entry and the service-location-violation type.
                Localization.BookTimeslotPage.Errors.TryGetValue("client_ids",
                        out var serviceLocationErrors);
                serviceLocationErrors
                    ?.TryGetValue(Brasalia.Core.Api.Models.Serialize.Error.Index.TypeEnum.ServiceLocationViolation,
                        out notEnoughMessage);

                // Falls back to the generic can't-join message when no localized message was
                // found.
                notEnoughMessage ??= Localization.OccurrencePage.CantJoinMessage;

                // DisplayAlert returns true when the accept button, Buy here, is pressed.
                if (await DisplayAlert(Localization.OccurrencePage.CantJoin,
                        GlobalConfig.ToUpperPopUpIfConfigured(notEnoughMessage),
                        Localization.BookTimeslotPage.BuyButton, Localization.OccurrencePage.Ok))
                {
                    NavigationService.SetDetailPage<ServicePackagesPage>(page =>
                    {
                        page.DefaultServiceId = Model.ServiceId;
                        // Makes the matched category current so the packages page opens on it,
                        // with the occurrence's service as the default.
                        Resolver.Resolve<IRuntimeSettingsService>().ServiceCategories.Current = category;
                    });
                }
            }
            else
            {
                await DisplayAlert(Localization.OccurrencePage.CantJoin,
                    GlobalConfig.ToUpperPopUpIfConfigured(Localization.OccurrencePage.CantJoinMessage),
                    Localization.OccurrencePage.Ok);
            }
        }
    }
}
