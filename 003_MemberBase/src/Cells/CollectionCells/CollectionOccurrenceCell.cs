/*
 * Shows one class occurrence as a swipeable row with its time, title and location, trainer, a
 * spaces or status text, and a background style chosen from the occurrence's flags. SetupUI builds
 * a three-column grid over a full-width background image and wraps it in a SwipeToView. The swipe
 * callbacks pass the current Model to ActionViewForModel and ActionViewTapped. OnModelUpdated
 * reads the model as an occurrence Index and rewrites every label, the visibility flags and the
 * background style class on each call.
 */
using App.Platform.Forms;
using App.Platform.Forms.Helpers;
using App.Platform.Ioc;
using App.Platform.Utils;
using App.Platform.ViewModels;
using Member.Base.Api.Models.Serialize.Occurrence;
using System;
using Xamarin.Forms;
using Index = Member.Base.Api.Models.Serialize.Occurrence.Index;

namespace Member.Base.Cells.CollectionCells
{
    [Provides(typeof(CollectionOccurrenceCell))]
    public class CollectionOccurrenceCell : CollectionViewCell
    {
        // Made before the base constructor runs SetupUI, which places them.
        protected Label TimeLabel = new Label { StyleClass = new string[] { "OccurrenceCellStackLayoutContentsLabelTime" } };
        protected Label ServiceTitleLabel = new Label { StyleClass = new string[] { "OccurrenceCellStackLayoutContentsStackLayoutDescriptionLabel" } };
        protected Label LocationLabel = new Label { StyleClass = new string[] { "OccurrenceCellStackLayoutContentsStackLayoutDescriptionLabel" } };
        protected Label SpacesLabel = new Label { StyleClass = new string[] { "OccurrenceCellStackLayoutContentsLabelSpaces" } };
        private Grid _contents;
        protected App.Platform.Forms.Controls.TintImage BackgroundImage;

        /// <summary>
        /// Called when the row is swiped, with the current Model, to build the action view; if
        /// unset, the swipe gets a null view.
        /// </summary>
        public Func<object, View> ActionViewForModel { get; set; }
        /// <summary>
        /// Receives the current Model when the swipe action view is tapped; if unset, the tap does
        /// nothing.
        /// </summary>
        public Action<object> ActionViewTapped { get; set; }

        protected override void SetupUI()
        {
            this.AutomationId = "occurrence_cell_id";

            BackgroundImage = new App.Platform.Forms.Controls.TintImage();

            // Columns: time (auto width), description stack (takes remaining width), spaces text
            // (auto width).
            _contents = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto },
                }
            };

            _contents.SetStyleClass("OccurrenceCellStackLayoutContents");
            // Added first so the later labels in the same cells draw over it.
            _contents.Children.Add(this.BackgroundImage);

            // Added with no position, so it lands in column 0, row 0.
            _contents.Children.Add(TimeLabel);
            _contents.Children.Add(new StackLayout
            {
                StyleClass = new string[]
                {
                    "OccurrenceCellStackLayoutContentsStackLayoutDescription"
                },
                Children =
                {
                    ServiceTitleLabel,
                    LocationLabel
                }
            }, 1, 0);
            _contents.Children.Add(SpacesLabel, 2, 0);

            // Spanning all three columns lets the background style cover the whole row.
            Grid.SetColumnSpan(this.BackgroundImage, 3);

            // The lambdas read this.Model when the swipe happens, so they use whatever model the
            // cell holds then, not the one present at setup.
            var frontView = new SwipeToView(_contents)
            {
                GetActionsView = () => this.ActionViewForModel?.Invoke(this.Model),
                ActionViewTapped = () => this.ActionViewTapped?.Invoke(this.Model)
            };
            this.Content = frontView;
            this.Content.BackgroundColor = Color.White;
        }

        protected override void OnModelUpdated(object model)
        {
            base.OnModelUpdated(model);

            var localization = Resolver.Resolve<Localization>();
            var occurrence = model.GetModelFromObject<Index>();

            // Sub-location is shown only when it differs, e.g. "Gym"/"Gym" gives "Gym", while
            // "Gym"/"Studio 2" gives "Gym (Studio 2)".
            var locationName = occurrence.LocationName == occurrence.SubLocationName ? occurrence.LocationName : occurrence.LocationName + " (" + occurrence.SubLocationName + ")";
            // "HH:mm" is a 24-hour clock in the localization culture, e.g. 18:30 rather than 6:30
            // PM.
            TimeLabel.Text = occurrence.OccursAt.ToClubTime().ToString("HH:mm", localization.Culture);
            ServiceTitleLabel.Text = $"{occurrence.ServiceTitle} {localization.At} {locationName}";
            // LocationLabel holds the trainer name; the location is folded into the title line
            // above.
            LocationLabel.Text = occurrence.TrainerName;
            ServiceTitleLabel.Text = ServiceTitleLabel.Text;

            // E.g. group size 12 with 9 attended gives 3, which uses the plural pattern with 3. At
            // exactly 0 the text is Full for a joined user, else WaitList. The background check
            // below instead treats any count at or over capacity as full.
            var availableSpaces = occurrence.ServiceGroupSize - occurrence.AttendedClientsCount;
            if (availableSpaces == 0)
                SpacesLabel.Text = occurrence.IsJoined ? localization.Full : localization.WaitList;
            else if (occurrence.IsJoined)
                SpacesLabel.Text = localization.Booked;
            else
                SpacesLabel.Text = availableSpaces == 1 ? string.Format(localization.OccurrenceEmptySpacePattern, 1) : string.Format(localization.OccurrenceEmptySpacesPattern, availableSpaces);

            // Each later matching check overrides the earlier ones, so the priority is past,
            // waiting, requested, joined, readonly, full, default. E.g. a joined past occurrence
            // gets the Past style.
            var styleClass = "OccurrenceCellBackground";
            if (occurrence.ServiceGroupSize <= occurrence.AttendedClientsCount)
                styleClass = "OccurrenceCellBackgroundFull";
            if (occurrence.IsReadonly)
                styleClass = "OccurrenceCellBackgroundReadonly";
            if (occurrence.IsJoined)
                styleClass = "OccurrenceCellBackgroundJoined";
            if (occurrence.IsRequested)
                styleClass = "OccurrenceCellBackgroundRequested";
            if (occurrence.IsWaiting)
            {
                styleClass = "OccurrenceCellBackgroundWaiting";
                SpacesLabel.Text = string.Format(localization.OccurrenceOnWaitListPattern, occurrence.PositionOnWaitingList);
                // This second assignment is the text shown: position 4 gives "4 on Wait List",
                // position 15 gives ">10 on Wait List".
                SpacesLabel.Text = occurrence.PositionOnWaitingList <= 10 ? $"{occurrence.PositionOnWaitingList} on Wait List" : ">10 on Wait List";

            }

            // Past wins over every other style. The text changes to the rate prompt only when
            // rating is allowed; otherwise it keeps the text set above.
            if (occurrence.IsPast)
            {
                styleClass = "OccurrenceCellBackgroundPast";
                if (occurrence.CanRate)
                {
                    SpacesLabel.Text = localization.SchedulePage.Rate;
                }
            }

            // One flag hides both the spaces text and the trainer line.
            SpacesLabel.IsVisible = occurrence.ShowFreeSpaces;
            LocationLabel.IsVisible = occurrence.ShowFreeSpaces;
            this.BackgroundImage.SetStyleClass(styleClass);
        }
    }
}
