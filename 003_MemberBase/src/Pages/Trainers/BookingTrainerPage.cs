/*
 * Shows a trainer's profile for a chosen time slot and lets the member book that slot as one
 * appointment. The caller sets ModelId and TimeSlot. OnIntentSet reads TimeSlot for the book
 * button text, LoadPageAsync fetches the trainer into Model, and OnPageLoaded copies Model into
 * the labels and the image bindings. Booking builds a create request from TimeSlot and the current
 * linked client, then posts it. A failure maps the first returned error to a localized message and
 * offers a purchase route when credits are insufficient, while a success shows a confirmation and
 * switches the detail page to the member's schedule.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using App.Platform;
using App.Platform.Api;
using App.Platform.Commands;
using App.Platform.Forms.Controls;
using App.Platform.Forms.Pages;
using App.Platform.Ioc;
using App.Platform.Localization;
using App.Platform.Services.SettingsService;
using Brasalia.Core.Api.Models.Serialize.Error;
using Member.Base.Api.Controllers.Schedule;
using Member.Base.Api.Controllers.Users;
using Member.Base.Api.Models.Appointments.Create;
using Member.Base.Api.Models.Serialize.Trainer;
using Member.Base.Api.Models.Trainers;
using Member.Base.Api.Models.Serialize.TimeSlot;
using Member.Base.Pages.Trainers;
using Xamarin.Forms;
using static App.Platform.Forms.Controls.PickImageControl;
using Member.Base.Api.Controllers.Clubs;
using Member.Base.Api.Models.Clubs;
using Member.Base.Pages.ServicePackage;
using System.Collections.Generic;


namespace Member.Base.Pages.Trainers
{
    /// <summary>
    /// Page state: ModelId and TimeSlot are inputs supplied by the navigating code, while Model is
    /// filled by LoadPageAsync and stays null if that request does not succeed.
    /// </summary>
    [Provides(typeof(BookingTrainerPage))]
    [XamlRef("BookingTrainerPage")]
    public class BookingTrainerPage : AsyncContentPageWithIntent<EmptyIntent>
    {
        public PickImageControl CoverImage { get; set; }

        public PickImageControl ProfileImage { get; set; }

        public LoadingStackLayout ButtonsLayout { get; set; }
        public Button BookButton { get; set; }
        public Button CancelButton { get; set; }
        public StackLayout ProfileImageBorder { get; set; }
        public Label NameLabel { get; set; }
        public Label BiographyTitleLabel { get; set; }
        public Label BiographyLabel { get; set; }
        public Label QualificationsTitleLabel { get; set; }
        public Label QualificationsLabel { get; set; }
        public Button ServicePackagesButton { get; set; }

        /// <summary>
        /// Trainer id passed to TrainersController.ShowAsync in LoadPageAsync, so it must be set
        /// before the page loads.
        /// </summary>
        public long ModelId { get; set; }

        /// <summary>
        /// Null until a successful load; OnPageLoaded returns early while it is null, and the
        /// service packages and buy flows pass it on as it stands.
        /// </summary>
        public Api.Models.Serialize.Trainer.Show Model { get; set; }
        /// <summary>
        /// Must be non-null before OnIntentSet runs and before booking. Its TrainerActivity
        /// supplies the trainer initials, the activity id and the service title, and Since supplies
        /// the appointment start.
        /// </summary>
        public Api.Models.Serialize.TimeSlot.Index TimeSlot { get; set; }

        protected override void SetupControls()
        {
            base.SetupControls();

            // The placeholder is read from the current club settings once, when the controls are
            // built, and the control is created disabled.
            CoverImage = new PickImageControl
            {
                StyleClass = new[] { "CoverPickImageControl" },
                Placeholder = Resolver.Resolve<IRuntimeSettingsService>().Session.CurrentClubSettings.TrainerDefaultCoverWallUrl,
                Enabled=false
            };
            // This binding only yields a value after OnPageLoaded sets BindingContext to Model;
            // nameof just supplies the property name as the binding path.
            CoverImage.SetBinding(AttachmentProperty, nameof(Model.CoverPhoto));

            ProfileImage = new PickImageControl
            {
                StyleClass = new[] { "ProfilePickImageControl" },
                Placeholder = "trainer_profile_image_placeholder",
                Enabled=false
            };
            ProfileImage.SetBinding(AttachmentProperty, nameof(Model.Image));

            ProfileImageBorder = new StackLayout
            {
                ClassId = "ProfileImageBorder"
            };

            NameLabel = new Label
            {
                StyleClass = new[] { "RelativeLayoutLabelName" },
                ClassId = "Name"
            };

            BiographyTitleLabel = new Label
            {
                ClassId = "Title",
                Text = Localization.TrainerPage.BiographyTitle
            };

            BiographyLabel = new Label
            {
                ClassId = "Section"
            };

            QualificationsTitleLabel = new Label
            {
                ClassId = "Title",
                Text = Localization.TrainerPage.QualificationsTitle
            };

            QualificationsLabel = new Label
            {
                ClassId = "Section"
            };

            ServicePackagesButton = new Button
            {
                ClassId = "ServicePackages",
                Text = "Service Packages",
                Command = new AsyncCommand(async () => 
                {
                    // Passes the Model reference as it is at the time of the tap, which is null if
                    // the trainer load failed.
                    await NavigationService.NavigateToAsync<TrainerServicePackagesPage>(page =>
                    {
                        page.Trainer = Model;
                    });
                })
            };

            // The command hands the BookTimeslot task to ButtonsLayout.WaitFor. ButtonsLayout is
            // only read when the command runs, after SetupLayout has created it, and the button
            // text is set later in OnIntentSet.
            BookButton = new Button
            {
                StyleClass = new[]{"ProgressiveBottomLayoutButton"},
                Command = new AsyncCommand(() => ButtonsLayout.WaitFor(BookTimeslot()))
            };
            CancelButton = new Button
            {
                Text = Localization.TrainerPage.BookingFlowCancelButton,
                Command = new AsyncCommand(CancelCommand)
            };
        }

        protected override void SetupLayout()
        {
            // Builds on the controls from SetupControls, which must already exist because
            // CancelButton and BookButton are placed as children of ButtonsLayout here.
            base.SetupLayout();

            // ButtonsLayout
            ButtonsLayout = new LoadingStackLayout
            {
                ClassId = "Buttons",
                Children = { CancelButton, BookButton }
            };

            // ContentLayout
            var contentLayout = new StackLayout
            {
                Children =
                {
                    new ScrollView
                    {
                        Content = GetInfoSection()
                    },
                    ButtonsLayout
                }
            };

            // Worked example for a parent 360 wide: the cover is 360 by 202.5 (16:9). The profile
            // image is 120 square at x 120, y 142.5, so its lower half sits below the cover.
            // Content starts at y 262.5 and fills the remaining height.
            var relativeLayout = new RelativeLayout();

            relativeLayout.Children.Add(CoverImage,
                heightConstraint: Constraint.RelativeToParent(parent => parent.Width / 16 * 9),
                widthConstraint: Constraint.RelativeToParent(parent => parent.Width),
                xConstraint: Constraint.RelativeToParent(parent => 0),
                yConstraint: Constraint.RelativeToParent(parent => 0)
            );

            // Added on every side of the border layout, so it reaches 4 units beyond the profile
            // image. At width 360 it is 128 square at x 116, y 138.5.
            const int borderWidth = 4;

            // The border is added before the profile image, so the image is drawn on top of it and
            // only the outer rim shows.
            relativeLayout.Children.Add(ProfileImageBorder,
                heightConstraint: Constraint.RelativeToParent(parent => (parent.Width / 3) + 2 * borderWidth ),
                widthConstraint: Constraint.RelativeToParent(parent => (parent.Width / 3) + 2 * borderWidth ),
                xConstraint: Constraint.RelativeToParent(parent => parent.Width / 3 - borderWidth),
                yConstraint: Constraint.RelativeToParent(parent => parent.Width / 16 * 9 - parent.Width / 6 - borderWidth)
            );

            relativeLayout.Children.Add(ProfileImage,
                heightConstraint: Constraint.RelativeToParent(parent => parent.Width / 3),
                widthConstraint: Constraint.RelativeToParent(parent => parent.Width / 3),
                xConstraint: Constraint.RelativeToParent(parent => parent.Width / 3),
                yConstraint: Constraint.RelativeToParent(parent => parent.Width / 16 * 9 - parent.Width / 6)
            );

            // Content begins where the profile image ends, at the cover height plus a sixth of the
            // width, and its height is whatever of the parent lies below that.
            relativeLayout.Children.Add(contentLayout,
                heightConstraint: Constraint.RelativeToParent(parent => parent.Height - parent.Width / 16 * 9 - parent.Width / 6 ),
                widthConstraint: Constraint.RelativeToParent(parent => parent.Width),
                xConstraint: Constraint.RelativeToParent(parent => 0),
                yConstraint: Constraint.RelativeToParent(parent => parent.Width / 16 * 9 + parent.Width / 6 )
                       
            );
            Content = relativeLayout;
        }

        protected StackLayout GetInfoSection()
        {
            var section = new StackLayout
            {
                StyleClass = new[] { "RelativeLayoutScrollViewStackLayout" },
                ClassId = "InfoSection",
                Children =
                {
                    NameLabel,
                    BiographyTitleLabel,
                    BiographyLabel,
                    QualificationsTitleLabel,
                    QualificationsLabel
                }
            };
            return section;
        }

        protected override void OnIntentSet()
        {
            base.OnIntentSet();
            // TimeSlot must already be set here; the localized format string receives the trainer
            // initials from the slot's activity.
            BookButton.Text = string.Format(Localization.BookTimeslotPage.BookButton,
                                           TimeSlot.TrainerActivity.Trainer.Initials);
        }

        protected override async Task LoadPageAsync()
        {
            // Only a success status replaces Model. On failure Model keeps its earlier value and
            // no error is shown, so OnPageLoaded leaves the labels empty when that value is null.
            var trainer = await new TrainersController().ShowAsync(ModelId, null);

            if (trainer.IsSuccessStatusCode)
            {
                Model = trainer.Trainer;
            }
        }

        protected override void OnPageLoaded()
        {
            if (Model == null)
            {
                return;
            }
            NameLabel.Text = Model.Name;
            // Each title label is shown or hidden together with its section, based on whether the
            // text is null or empty; the text itself is assigned after expanding HTML entities.
            BiographyTitleLabel.IsVisible = !string.IsNullOrEmpty(Model.Bio);
            BiographyLabel.IsVisible = !string.IsNullOrEmpty(Model.Bio);
            BiographyLabel.Text = HtmlUtility.ExpandHtmlEntities(Model.Bio);
            QualificationsTitleLabel.IsVisible = !string.IsNullOrEmpty(Model.Qualifications);
            QualificationsLabel.IsVisible = !string.IsNullOrEmpty(Model.Qualifications);
            QualificationsLabel.Text = HtmlUtility.ExpandHtmlEntities(Model.Qualifications);
            // Assigning the binding context activates the CoverPhoto and Image bindings set up in
            // SetupControls.
            ProfileImage.BindingContext = Model;
            CoverImage.BindingContext = Model;
        }

        protected Api.Models.Appointments.Create.Request PrepareRequest()
        {
            // A single, non-recurring appointment for the slot's trainer activity starting at
            // TimeSlot.Since. The client id comes from the currently linked client and is null
            // when there is none.
            var request = new Api.Models.Appointments.Create.Request
            {
                Appointment = new Api.Models.Appointments.Create.Request.AppointmentHash
                {
                    ClientIds = RequestHelper.NullOrArray(Resolver.Resolve<IRuntimeSettingsService>().LinkedClients.Current?.Id),
                    TrainerActivityId = TimeSlot.TrainerActivity.Id,
                    ReccurrenceAttributes = new Api.Models.Appointments.Create.Request.AppointmentHash.ReccurrenceAttributesHash()
                    {
                        Template = Api.Models.Appointments.Create.Request.AppointmentHash.ReccurrenceAttributesHash.TemplateEnum.Single,
   
                        StartsAt = TimeSlot.Since
                    }
                }
            };

            return request;
        }

        protected async Task BookTimeslot()
        {
            var request = PrepareRequest();
            var response = await new AppointmentsController().CreateAsync(request);

            if (!response.IsSuccessStatusCode)
            {
                // Only the first error in the response is used, and a missing appointment or error
                // list counts as no error.
                var error = response.Appointment?.Errors?.FirstOrDefault();

                if (error != null)
                {
                    string message = null;
                    // The localized errors are a two-level lookup, first by the field the error is
                    // on and then by its type. If either level is missing, message stays null and
                    // falls back to the generic failure text; for example, a known field with an
                    // unknown type still gets the generic text.
                    Localization.BookTimeslotPage.Errors.GetValueOrDefault(error.On)?.TryGetValue(error.Type, out message);
                    message ??= Localization.BookTimeslotPage.FailedBookingAlert.Text;

                    // Insufficient credits go to the overridable handler with the resolved message
                    // instead of a plain alert.
                    if (error.Type == Brasalia.Core.Api.Models.Serialize.Error.Index.TypeEnum.InsufficientCredits)
                    {
                        await NotEnoughCreditsHandler(message);
                    }
                    else
                    {
                        await DisplayAlert(Localization.BookTimeslotPage.FailedBookingAlert.Title,
                                           message.ToUpperPopUpIfConfigured(),
                                           Localization.BookTimeslotPage.FailedBookingAlert.ConfirmButton);
                    }
                }
                else
                {
                    // A failure without any error payload only gets the generic failure text.
                    await DisplayAlert(Localization.BookTimeslotPage.FailedBookingAlert.Title,
                                       Localization.BookTimeslotPage.FailedBookingAlert.Text.ToUpperPopUpIfConfigured(),
                                       Localization.BookTimeslotPage.FailedBookingAlert.ConfirmButton);
                }
            }
            else
            {
                // The rating event and the switch to the schedule only happen after the
                // confirmation alert has been dismissed.
                await DisplayAlert(Localization.BookTimeslotPage.SuccessfullBookingAlert);

                await Resolver.Resolve<RateMe>().EventSuccessfullBooking();

                NavigationService.SetDetailPage<Schedule.MySchedulePage>();
            }
        }

        /// <summary>
        /// Cancelling just pops this page; nothing has been sent to the server at that point.
        /// </summary>
        private Task CancelCommand()
        {
            return NavigationService.PopAsync();
        }

        /// <summary>
        /// The alert has two buttons, and DisplayAlert returns true for the first one, Buy. Buy
        /// opens the trainer's service packages with the search pre-filled with this slot's service
        /// title, while the confirm button replaces the detail page with the trainers list. The
        /// method is virtual, so derived pages can change this handling.
        /// </summary>
        protected virtual async Task NotEnoughCreditsHandler(string errorText)
        {
            if (await DisplayAlert(Localization.BookTimeslotPage.FailedBookingAlert.Title, errorText.ToUpperPopUpIfConfigured(), Localization.BookTimeslotPage.BuyButton, Localization.BookTimeslotPage.FailedBookingAlert.ConfirmButton))
            {
                await NavigationService.NavigateToAsync<TrainerServicePackagesPage>(page =>
                {
                    page.Trainer = Model;
                    page.SearchBar.Text = TimeSlot.TrainerActivity.Service.ServiceTitle;
                });
            }
            else
            {
                NavigationService.SetDetailPage<TrainersPage>();
            }
        }
    }
}
