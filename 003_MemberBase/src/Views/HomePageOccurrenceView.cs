/*
 * Shows the signed-in user's next upcoming occurrence on a home page by switching among four
 * stacked layouts: a loading spinner, a swipeable card with date, service, location and wait-list
 * position, a "no future booking" prompt, and a failure message. The constructor builds the labels
 * and the action view. SetupView must run next to build and attach the layouts, and only then may
 * LoadNextOccurrence be called, since it toggles those layouts. LoadNextOccurrence fetches one
 * occurrence into NextOccurrence, which the card's tap handler and its action view both read.
 * Actions picked in the action view go through PerformAction, which calls the API, shows any
 * refusal as an alert and then reloads.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using App.Platform.Forms;
using App.Platform.Ioc;
using App.Platform.Providers;
using App.Platform.Services.Navigation;
using App.Platform.Services.SettingsService;
using App.Platform.Utils;
using Member.Base.Api.Controllers.Schedule;
using Member.Base.Api.Models.Occurrences.Index;
using Member.Base.Api.Models.Serialize.Occurrence;
using Member.Base.Pages.Home;
using Member.Base.Pages.Schedule;
using Member.Base.Views.Schedule;
using Xamarin.Forms;
using OccurrenceAction = Member.Base.Api.Models.Serialize.Occurrence.Action;
using Index = Member.Base.Api.Models.Serialize.Occurrence.Index;

namespace Member.Base.Views
{
    [Provides(typeof(HomePageOccurrenceView))]
	public class HomePageOccurrenceView : StackLayout
	{
        /// <summary>
        /// The occurrence currently shown on the card. It is null while loading or when none was
        /// found, and the swipe and tap handlers read it at the moment they fire.
        /// </summary>
        public Index NextOccurrence;
		protected Label DateLabel;
		protected Label ServiceLabel;
		protected Label LocationLabel;
		/// <summary>
		/// One instance is reused for every swipe, and GetActionsView refreshes it with the current
		/// occurrence before returning it.
		/// </summary>
		protected ActionView<Index> ActionView;
		/// <summary>
		/// Set by SetupView and used to show alerts. After each load it also notifies a
		/// ProgressiveHomePage and re-lays-out a RelativeLayout content.
		/// </summary>
		protected ContentPage parentPage;
		protected readonly Localization _localization;
        protected SwipeToView NextOccurrenceLayout { get; set; }
        protected StackLayout NoNextOccurrenceLayout { get; set; }
        protected StackLayout LoadingOccurrenceLayout { get; set; }
        protected StackLayout FailedToLoadLayout { get; set; }
        /// <summary>
        /// Runs on a tap of "Tap here to book a class"; the timetable unless a page sets its own.
        /// </summary>
        public System.Action ClickHereToMakeBookingAction { get; set; } = () => Resolver.Resolve<INavigationService>().SetDetailPage<Pages.Schedule.ClubSchedulePage>();
        protected Label TitleLabel;
        public Label WaitListPositionLabel { get; set; }
        protected StackLayout NextOccurrenceContent { get; set; }
        protected StackLayout NoNextOccurrenceContent { get; set; }

        /// <summary>
        /// Creates the labels and the action view that SetupView places.
        /// </summary>
        public HomePageOccurrenceView()
        {
            _localization = Resolver.Resolve<Localization>();
            DateLabel = new Label { StyleClass = new[] { "HomePageOccurrenceViewSwipeToViewLabelDate" } };
            ServiceLabel = new Label { StyleClass = new[] { "HomePageOccurrenceViewSwipeToViewLabelService" } };
            LocationLabel = new Label { StyleClass = new[] { "HomePageOccurrenceViewSwipeToViewLabelLocation" } };
            WaitListPositionLabel = new Label { StyleClass = new[] { "HomePageOccurrenceViewSwipeToViewLabelWaitList" }, IsVisible = false };
            ActionView = new ActionView<Index>(false);
        }

		/// <summary>
		/// Call once before LoadNextOccurrence, because that method dereferences the layouts built
		/// here.
		/// </summary>
		public virtual void SetupView(ContentPage parentPage, string title = null)
		{
			this.parentPage = parentPage;
            ActionView.HeightRequest = ActionView.WidthRequest = 90;

            NextOccurrenceContent = new StackLayout
            {
                StyleClass = new []{ "HomePageOccurrenceViewSwipeToViewStackLayout" },
                Children =
                {
                    WaitListPositionLabel,
                    DateLabel,
                    ServiceLabel,
                    LocationLabel
                }
            };

            // The title is optional and goes above the wait-list label at index 0. Without it
            // TitleLabel stays null, which LoadNextOccurrence checks before hiding it.
            if (!string.IsNullOrEmpty(title)) 
            {
                TitleLabel = new Label
                {
                    StyleClass = new[] { "HomePageOccurrenceViewSwipeToViewLabelTitle" },
                    Text = title
                };
                NextOccurrenceContent.Children.Insert(0, TitleLabel);
            }

            // The card starts hidden. Tapping it opens OccurrencePage for whatever NextOccurrence
            // holds at tap time.
            NextOccurrenceLayout = new SwipeToView(NextOccurrenceContent)
            {
                IsVisible = false,
                StyleClass = new[] { "HomePageOccurrenceViewSwipeToView" },
                ActionViewTapped = async () =>
                {
                    await Resolver.Resolve<INavigationService>().NavigateToAsync<OccurrencePage>((page) =>
                    {
                        page.ModelId = NextOccurrence.Id;
                        page.ActivityCategoryId = NextOccurrence.ActivityCategoryId;
                    });
                }
            };
            
            ActionView.ActionRequested += PerformAction;

            // Runs on each swipe, so the actions always match the occurrence loaded last.
            NextOccurrenceLayout.GetActionsView = () =>
            {
                // With nothing loaded, an empty view is returned instead of the action view.
                if (NextOccurrence == null) return new ContentView();
                ActionView.UpdateView(NextOccurrence);
                return ActionView;
            };

            NoNextOccurrenceContent = new StackLayout
            {
                IsVisible = false,
                StyleClass = new[] { "HomePageOccurrenceViewOccurrence" },
                Children =
                {
                    new Label()
                    {
                        StyleClass = new[] { "HomePageOccurrenceViewOccurrenceLabelHeader" },
                        Text = _localization.OccurrencePage.NoFutureBooking
                    },
                    new Label()
                    {
                        StyleClass = new[] { "HomePageOccurrenceViewOccurrenceLabel" },
                        Text = _localization.OccurrencePage.ClickToBook
                    }
                }
            };

            // The same StackLayout object backs both properties.
            NoNextOccurrenceLayout = NoNextOccurrenceContent;

            var appSettings = Resolver.Resolve<IRuntimeSettingsService>().AppSettings;
            var classesButton = appSettings.CustomButtons?.FirstOrDefault(x => x.Button == Brasalia.Core.Api.Models.Serialize.MobileApplicationSection.Button.ClassesButton && x.Section == Brasalia.Core.Api.Models.Serialize.MobileApplicationSection.Section.SchedulePage);

            // The lambda reads ClickHereToMakeBookingAction at tap time, so a page can replace it
            // after SetupView and the tap still uses the new value.
            NoNextOccurrenceLayout.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => {
                    ClickHereToMakeBookingAction();
                })
            });

            // The loading and failure panels both start visible, and LoadNextOccurrence sets the
            // real state.
            LoadingOccurrenceLayout = new StackLayout
            {
                IsVisible = true,
                StyleClass = new[] { "HomePageOccurrenceViewOccurrence" },
                Children =
                {
                    new ActivityIndicator
                    {
                        IsRunning = true,
                        Color = Xamarin.Forms.Color.White
                    }
                }
            };

            FailedToLoadLayout = new StackLayout
            {
                IsVisible = true,
                StyleClass = new[] { "HomePageOccurrenceViewOccurrence" },
                Children =
                {
                    new Label()
                    {
                        StyleClass = new[] { "HomePageOccurrenceViewOccurrenceLabel" },
                        Text = _localization.OccurrencePage.FailedToLoad
                    }
                }
            };

            // Tapping the failure message retries the whole load.
            FailedToLoadLayout.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () => {
                    await LoadNextOccurrence();
                })
            });

            // The four panels stack vertically in this order, and hidden ones take no space.
            Children.Add(NextOccurrenceLayout);
            Children.Add(NoNextOccurrenceLayout);
            Children.Add(LoadingOccurrenceLayout);
            Children.Add(FailedToLoadLayout);
        }

		/// <summary>
		/// An async void event handler, so every exception is caught here. The log string collects
		/// step markers for the error entry; for example, "::1::5" means PerformActionAsync threw
		/// before step 6.
		/// </summary>
		protected async void PerformAction(Index occurrence, OccurrenceAction action)
		{
		    var log = string.Empty;
		    try
		    {
		        log += "::1";
                // Locked stays set until the action finishes. If an exception is thrown after this
                // line it is reset in the catch.
                ActionView.Locked = true;
		        // The swipe actions close before any alert appears.
		        NextOccurrenceLayout.DismissActionView();

                // A late cancel needs confirmation. DisplayAlert returns true only for the accept
                // ("Ok") button.
                if (action == OccurrenceAction.LateCancel)
				{
                    log += "::2";
					var result = await parentPage.DisplayAlert(_localization.OccurrencePage.Warning, Resolver.Resolve<Localization>().SchedulePage.LateCancelWarning, _localization.OccurrencePage.Ok, _localization.OccurrencePage.Cancel);

					// Declining unlocks and refreshes the action view without calling the API or
					// reloading.
					if (!result)
					{
                        log += "::3";
						ActionView.Locked = false;
						ActionView.UpdateView(occurrence);
                        log += "::4";
						return;
					}
				}

		        log += "::5";
		        var API = new OccurrencesController();
				var response = await API.PerformActionAsync(occurrence, action);
                log += "::6";
                // Alerts appear only when a failure carries a Result; a failure without one just
                // reloads. The schedule alert is independent, and the else-if chain adds at most
                // one of the credit or attendee alerts, so up to two alerts can show.
                if (!response.Success && response.Result != null)
                {
                    if (response.Result.ScheduleViolated)
                    {
                        await parentPage.DisplayAlert(_localization.OccurrencePage.BookingFailed, _localization.OccurrencePage.ScheduleViolatedMessage, _localization.OccurrencePage.Ok);
                    }
                    if (response.Result.CreditsViolated)
                    {
                        await parentPage.DisplayAlert(_localization.OccurrencePage.CantJoin, _localization.OccurrencePage.CreditsViolatedMessage, _localization.OccurrencePage.Ok);
                    }
                    else if (response.Result.CreditsCannotUsed)
                    {
                        await parentPage.DisplayAlert(_localization.OccurrencePage.CantJoin, _localization.OccurrencePage.CreditsCannotUsedMessage, _localization.OccurrencePage.Ok);
                    }
                    else if (response.Result.AttendeesCountViolated)
                    {
                        await parentPage.DisplayAlert(_localization.OccurrencePage.AttendeesCountViolatedHeader, _localization.OccurrencePage.AttendeesCountViolatedMessage, _localization.OccurrencePage.Ok);
                    }
                }

                // Unlocks before reloading, because the reload replaces the card contents.
                ActionView.Locked = false;
                await LoadNextOccurrence();
                log += "::7";
            }
            catch (Exception ex)
            {
                // On an exception the view is unlocked but not reloaded, so the card keeps its
                // previous state.
                Resolver.Resolve<ILoggingServiceProvider>().Error(ex, log);
                ActionView.Locked = false;
            }
        }

		/// <summary>
		/// Hides everything but the spinner and clears NextOccurrence, then requests at most one
		/// occurrence (Count 1, Start 0). The window runs from now to 4320 hours (180 days) ahead,
		/// limited to occurrences visible on the schedule. A null Occurrences list shows the
		/// failure panel; an empty list shows the no-booking prompt.
		/// </summary>
		public virtual async Task LoadNextOccurrence()
        {
            NoNextOccurrenceLayout.IsVisible = false;
            NextOccurrenceLayout.IsVisible = false;
            FailedToLoadLayout.IsVisible = false;
            LoadingOccurrenceLayout.IsVisible = true;
            NextOccurrence = null;
            // The current user's Id, or null if no user is signed in. It is sent as both the
            // filter's ClientId and the request's ClientId.
            var token = Resolver.Resolve<IRuntimeSettingsService>().Session.CurrentUser?.Id;
            var API = new OccurrencesController();
            var response = await API.IndexAsync(new Request
            {
                Limit = new Request.LimitHash
                {
                    Count = 1,
                    Start = 0
                },
                UnifiedFilters = new Request.UnifiedFiltersHash
                {
                    ClientId = token,
                    Since = DateTime.UtcNow,
                    Till = DateTime.UtcNow + TimeSpan.FromHours(4320),
                    VisibleOnSchedule = true
                },
                ClientId = token
            });
            
            if (response.Occurrences != null)
            {
                NextOccurrence = response.Occurrences.FirstOrDefault();

                if (NextOccurrence != null)
                {
                    // After ToClubTime, the date is formatted in the localization culture as full
                    // weekday name, two-digit day, two-digit month number, four-digit year and
                    // 24-hour time.
                    DateLabel.Text = NextOccurrence.OccursAt.ToClubTime().ToString("dddd, dd MM yyyy, HH:mm", _localization.Culture);
                    ServiceLabel.Text = NextOccurrence.ServiceTitle;
                    // Equal names show once; otherwise the result reads "Location (SubLocation)".
                    LocationLabel.Text = NextOccurrence.LocationName == NextOccurrence.SubLocationName ? NextOccurrence.LocationName : $"{NextOccurrence.LocationName} ({NextOccurrence.SubLocationName})";

                    NextOccurrenceLayout.IsVisible = true;

                    // A wait-listed occurrence shows its position and hides the optional title.
                    if (NextOccurrence.IsWaiting)
                    {
                        WaitListPositionLabel.IsVisible = true;
                        if (TitleLabel != null)
                            TitleLabel.IsVisible = false;
                        WaitListPositionLabel.Text = $"{NextOccurrence.PositionOnWaitingList} on Wait List";
                    }
                    else
                    {
                        WaitListPositionLabel.IsVisible = false;
                    }
                }
                else
                {
                    NoNextOccurrenceLayout.IsVisible = true;
                }
            }
            else
            {
                FailedToLoadLayout.IsVisible = true;
            }

            LoadingOccurrenceLayout.IsVisible = false;

            // Runs after every completed load, whatever its outcome, so the host page can finish
            // its own loading and re-run layout after the visibility changes.
            if (parentPage is ProgressiveHomePage progressiveHomePage)
                progressiveHomePage.NextOccurenceLoadingFinished();
            if (parentPage.Content is RelativeLayout relativeLayout)
                relativeLayout.ForceLayout();
        }
    }
}
