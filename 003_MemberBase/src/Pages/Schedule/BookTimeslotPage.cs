/*
 * Books one appointment inside a free time slot passed in as the intent. The page shows the slot's
 * day and range, lets the member pick a start time within it, and shows the end time worked out
 * from the service duration. SetupControls creates the controls and reads the club's booking
 * interval, SetupLayout arranges them, and OnIntentSet fills them from the slot. On Book, the
 * picked minute is first checked against the interval. With a trainer on the activity the page
 * posts an appointment request and handles success, localized errors and insufficient credits;
 * without one it opens a trainer list for the chosen start and end.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Essentials;
using System.Threading.Tasks;
using Member.Base.Api;
using Member.Base.Api.Models.Appointments.Create;
using Member.Base.Pages.ServicePackage;
using Member.Base.Api.Models.Serialize.Trainer;
using TimeSlot = Member.Base.Api.Models.Serialize.TimeSlot;
using Member.Base.Api.Controllers.Schedule;
using Member.Base.Pages.Trainers;
using App.Platform;
using App.Platform.Api;
using App.Platform.Forms.Pages;
using App.Platform.Localization;
using App.Platform.Ioc;
using App.Platform.Services.SettingsService;
using App.Platform.Utils;
using App.Platform.Forms.Controls;
using App.Platform.Commands;
using Brasalia.Core.Api.Models.Serialize.Error;

namespace Member.Base.Pages.Schedule
{
    [Provides(typeof(BookTimeslotPage))]
    public class BookTimeslotPage : AsyncContentPageWithIntent<TimeSlot.Index>
    {
        /// <summary>
        /// Step of 5 minutes used when no club settings are loaded; the same value configures the
        /// picker's minute steps and drives the divisibility check in BookButtonCommand.
        /// </summary>
        protected int MinuteInterval { get; set; } = 5;
        public Label DayLabel { get; set; }
        public Label FromTillLabel { get; set;}
        public Label StartLabel { get; set; }
        public Label EndLabel { get; set; }
        public Label EndTimeLabel { get; set; }
        public EmbeddedTimePicker EmbeddedFrom { get; set; }
        public LoadingStackLayout ButtonsLayout { get; set; }
        public Button BookButton { get; set; }
        public Button CancelButton { get; set; }
        protected override void SetupControls()
        {
            base.SetupControls();

            DayLabel = new Label
            {
                StyleClass = new[] { "StackLayoutStackLayoutDayHeaderLabel" },
                ClassId = "Day"
            };

            FromTillLabel = new Label
            {
                StyleClass = new[] { "StackLayoutStackLayoutLabelFromTill" },
                ClassId = "FromTill"
            };

            StartLabel = new Label
            {
                StyleClass = new[] { "StackLayoutStackLayoutStackLayoutStartLabelStart" },
                ClassId = "Start"
            };

            EndLabel = new Label
            {
                StyleClass = new[] { "StackLayoutStackLayoutStackLayoutEndLabelEnd" },
                ClassId = "End"
            };

            EndTimeLabel = new Label
            { 
                StyleClass = new[] { "StackLayoutStackLayoutStackLayoutEndLabelEndTime" },
                ClassId = "EndTime"
            };

            var runtimeSettings = Resolver.Resolve<IRuntimeSettingsService>();

            if ( runtimeSettings.Session.CurrentClubSettings != null )
            {
                // The club value is taken as is. A club interval of 0 would make the modulo check
                // in BookButtonCommand throw DivideByZeroException.
                MinuteInterval = runtimeSettings.Session.CurrentClubSettings.BookingMinutesInterval;
            }

            EmbeddedFrom = new EmbeddedTimePicker 
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                MinuteInterval = MinuteInterval
            };

            // With the page as binding context, the picker's Time is tied to the page's Time
            // property, so a value that reaches the setter below also refreshes EndTimeLabel.
            EmbeddedFrom.SetBinding(EmbeddedTimePicker.TimeProperty, "Time");
            EmbeddedFrom.BindingContext = this;

            // No text is set here; OnIntentSet labels this button according to whether the
            // activity has a trainer. The plain Command wraps the async void handler, so nothing
            // awaits the booking.
            BookButton = new Button
            { 
                StyleClass = new[] { "ProgressiveBottomLayoutButton" },
                Command = new Command(BookButtonCommand)
            };

            CancelButton = new Button
            {
                StyleClass = new[] { "ProgressiveBottomLayoutButton" },
                Text = Localization.BookTimeslotPage.CancelButton,
                Command = new AsyncCommand(CancelCommand)
            };
        }
        protected TimeSpan time = new TimeSpan(0, 0, 0);
        /// <summary>
        /// The setter reads Intent.TrainerActivity.Service, so it must only run once an intent is
        /// set. The end time is the start plus the duration, with hours and minutes each cast to
        /// int. For example, 9:30 plus 1 h 15 min shows "10:45". Hours are not padded, so 8:00 plus
        /// 30 min shows "8:30". Hours wrap past midnight because TimeSpan.Hours drops whole days,
        /// so 23:30 plus 1 h shows "0:30".
        /// </summary>
        public TimeSpan Time 
        {
            get 
            {
                return this.time;
            }
            set 
            {
                this.time = value;
                var endTime = value.Add(new TimeSpan((int)Intent.TrainerActivity.Service.DurationInHours, (int)Intent.TrainerActivity.Service.DurationInMinutes, 0));
                EndTimeLabel.Text = endTime.Hours + ":" + endTime.Minutes.ToString("00"); 
            }
        }
        protected override void SetupLayout()
        {
            base.SetupLayout();

            // Three columns: the cancel button, a 2-unit fixed spacer, and the book button. The
            // two buttons share the remaining width equally.
            var grid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(2) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                }
            };

            // Added without coordinates, so it lands in column 0, row 0.
            grid.Children.Add(CancelButton);
            grid.Children.Add(new ContentView { StyleClass = new[] { "ProgressiveBottomLayoutContentView" } }, 1, 0);
            grid.Children.Add(BookButton, 2, 0);

            ButtonsLayout = new LoadingStackLayout
            {
                Children = { grid }
            };

            if (UIConfig.IsProgressiveBottomBar)
            {
                ButtonsLayout.StyleClass = new[] { "ProgressiveBottomLayoutHorizontal" };
                // Each button gets half the screen width in device-independent units, minus 3. For
                // a 1080 px wide screen at density 3, that is 1080 / 3 / 2 - 3 = 177.
                var width = (DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density / 2 - 3);
                BookButton.WidthRequest = width;
                CancelButton.WidthRequest = width;
            }

            Content = new StackLayout
            {
                Children =
                {
                    new StackLayout
                    { 
                        StyleClass = new[] { "StackLayoutStackLayoutDayHeader" },
                        Children =
                        {
                            DayLabel,
                        }
                    },
                    new StackLayout
                    {
                        StyleClass = new[] { "StackLayoutStackLayout" },
                        Children = 
                        {
                            FromTillLabel,

                            new StackLayout
                            {
                                Children = 
                                { 
                                    StartLabel
                                }
                            },

                            EmbeddedFrom,

                            new StackLayout
                            {
                                StyleClass = new[] { "StackLayoutStackLayoutStackLayoutEnd" },
                                Children = 
                                {
                                    EndLabel,
                                    EndTimeLabel
                                }
                            },
                            ButtonsLayout
                        }
                    }
                }
            };
        }
        protected override void OnIntentSet()
        {
            base.OnIntentSet();

            if (Intent == null)
            {
                return;
            }

            var trainer = Intent.TrainerActivity.Trainer;

            // Without a trainer, the button invites the member to find trainers, and
            // BookButtonCommand navigates to a trainer list instead of booking.
            BookButton.Text = (trainer == null ? Localization.BookTimeslotPage.BookButtonFindTrainers :
                                                 string.Format(Localization.BookTimeslotPage.BookButton, trainer.Initials));

            // All three values are times of day in club time. The picker starts at the slot start
            // and cannot leave the Since..Till range.
            EmbeddedFrom.Time = Intent.Since.ToClubTime().TimeOfDay;
            EmbeddedFrom.MinimumTime = Intent.Since.ToClubTime().TimeOfDay;
            EmbeddedFrom.MaximumTime = Intent.Till.ToClubTime().TimeOfDay;

            DayLabel.Text = Intent.Since.ToClubTime().Date.ToString(Localization.SchedulePage.HeaderFormat, Localization.Culture);
            FromTillLabel.Text = Intent.Since.ToClubTime().ToString("HH:mm", Localization.Culture);
            // A slot whose Since equals Till shows only its start time, not a range.
            if (Intent.Since != Intent.Till)
            {
                FromTillLabel.Text += " - " + Intent.Till.ToClubTime().ToString("HH:mm", Localization.Culture);
            }

            StartLabel.Text = Localization.BookTimeslotPage.Starts;
            EndLabel.Text = Localization.BookTimeslotPage.Ends;

            // On Android the time range is appended to the day header and its own label is hidden.
            if ( Device.RuntimePlatform == Device.Android )
            {
                FromTillLabel.IsVisible = false;
                DayLabel.Text += "   " + FromTillLabel.Text;
            }

            Title = Intent.TrainerActivity.Service.ServiceTitle;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // This runs every time the page shows, so any earlier pick is reset to the slot start,
            // for example after returning from the trainer list.
            EmbeddedFrom.Time = Intent.Since.ToClubTime().TimeOfDay;
        }

        protected Request PrepareRequest()
        {
            // The start is the club-time date of Since plus the picked time of day, converted to
            // UTC. Only the currently selected linked client's id is passed to
            // RequestHelper.NullOrArray.
            return new Request
            {
                Appointment = new Request.AppointmentHash
                {
                    ClientIds = RequestHelper.NullOrArray(Resolver.Resolve<IRuntimeSettingsService>().LinkedClients.Current?.Id),
                    TrainerActivityId = Intent.TrainerActivity.Id,
                    ReccurrenceAttributes = new Request.AppointmentHash.ReccurrenceAttributesHash
                    {
                        Template = Request.AppointmentHash.ReccurrenceAttributesHash.TemplateEnum.Single,
                        StartsAt = (Intent.Since.ToClubTime().Date.Add(EmbeddedFrom.Time)).ToUtc()
                    }
                }
            };
        }

        protected async void BookButtonCommand()
        {
            // Only the minutes are checked, not the offset from the slot start. With an interval
            // of 15, a pick of 10:40 gives 40 % 15 = 10, so an alert names the interval and
            // nothing is sent.
            if (EmbeddedFrom.Time.Minutes % MinuteInterval != 0 )
            {
                await DisplayAlert(
                    Localization.BookTimeslotPage.Error,
                    string.Format(Localization.BookTimeslotPage.ErrorMessagePattern, MinuteInterval),
                    Localization.BookTimeslotPage.Ok );

                return;
            }

            if ( Intent.TrainerActivity.Trainer != null )
            {
                // The loading layout wraps the request so the buttons show progress until
                // BookTimeslot finishes.
                await ButtonsLayout.WaitFor( BookTimeslot() );
            }
            else
            {
                var service = Intent.TrainerActivity.Service;

                // The start is built the same way as in PrepareRequest. The end adds the service
                // duration, so the trainer list searches exactly the chosen window.
                var startsAtNT = (Intent.Since.ToClubTime().Date.Add(EmbeddedFrom.Time)).ToUtc();

                var endTimeNT = startsAtNT.Add(new TimeSpan((int)service.DurationInHours, (int)service.DurationInMinutes, 0));

                await NavigationService.NavigateToAsync<BookingTrainersPage>(page =>
                {
                    page.TimeSlot = new TimeSlot.Index()
                    {
                        Since = startsAtNT,
                        Till = endTimeNT,
                        TrainerActivity = Intent.TrainerActivity
                    };
                }, true);
            }
        }

        /// <summary>
        /// On success, the page shows a confirmation, reports the booking to RateMe, and switches
        /// the detail page to MySchedulePage. On failure, only the first error returned for the
        /// appointment is shown.
        /// </summary>
        protected virtual async Task BookTimeslot()
        {
            var request = PrepareRequest();

            var response = await new AppointmentsController().CreateAsync(request);

            if (response.IsSuccessStatusCode)
            {
                await DisplayAlert(Localization.BookTimeslotPage.SuccessfullBookingAlert);

                await Resolver.Resolve<RateMe>().EventSuccessfullBooking();

                NavigationService.SetDetailPage<MySchedulePage>();
            }
            else
            {
                var error = response.Appointment?.Errors?.FirstOrDefault();
                if ( error != null)
                {
                    // errorText stays empty if no entry matches error.On. Otherwise it takes
                    // whatever the inner TryGetValue writes, and a null result falls back to the
                    // generic failure text.
                    var errorText = string.Empty;

                    Localization.BookTimeslotPage.Errors.TryGetValue(error.On, out ErrorLocalization inLocalization);

                    inLocalization?.TryGetValue(error.Type, out errorText);

                    if ( errorText == null)
                    {
                        errorText = Localization.BookTimeslotPage.FailedBookingAlert.Text;
                    }

                    // Insufficient credits is the only error type that gets a choice to buy more;
                    // every other type gets a plain alert.
                    if ( error.Type == Brasalia.Core.Api.Models.Serialize.Error.Index.TypeEnum.InsufficientCredits )
                    {
                        await NotEnoughCreditsHandler(errorText);
                    }
                    else
                    {
                        await DisplayAlert(
                            Localization.BookTimeslotPage.FailedBookingAlert.Title,
                            errorText.ToUpperPopUpIfConfigured(),
                            Localization.BookTimeslotPage.FailedBookingAlert.ConfirmButton );
                    }
                }
                else
                {
                    // The response carried no appointment error details, so the generic failure
                    // text is shown.
                    await DisplayAlert(
                        Localization.BookTimeslotPage.FailedBookingAlert.Title,
                        Localization.BookTimeslotPage.FailedBookingAlert.Text.ToUpperPopUpIfConfigured(),
                        Localization.BookTimeslotPage.FailedBookingAlert.ConfirmButton );
                }
            }
        }

        private Task CancelCommand()
        {
            return NavigationService.PopAsync(false, true);
        }

        /// <summary>
        /// Only reached from BookTimeslot, which runs only when the activity has a trainer, so
        /// Trainer.Id is available. Choosing Buy opens that trainer's service packages pre-filtered
        /// by the service title. Declining switches the detail page to the trainers list.
        /// </summary>
        protected virtual async Task NotEnoughCreditsHandler( string errorText )
        {
            if ( await DisplayAlert(
                    Localization.BookTimeslotPage.FailedBookingAlert.Title,
                    errorText.ToUpperPopUpIfConfigured(),
                   Localization.BookTimeslotPage.BuyButton,
                   Localization.BookTimeslotPage.FailedBookingAlert.ConfirmButton ) )
            {
                await NavigationService
                    .NavigateToAsync<TrainerServicePackagesPage>(page =>
                    {
                        page.TrainerId = Intent.TrainerActivity.Trainer.Id;
                        page.SearchBar.Text = Intent.TrainerActivity.Service.ServiceTitle;
                    }, true);
            }
            else
            {
                NavigationService.SetDetailPage<TrainersPage>();
            }
        }
    }
}
