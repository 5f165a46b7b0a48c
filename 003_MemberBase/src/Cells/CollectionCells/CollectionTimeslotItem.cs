/*
 * Shows a timeslot as one row: a time label, a navigation arrow in the second column and a
 * separator spanning both columns. SetupUI builds the row once, and OnModelUpdated changes only
 * the label text for each new model.
 */
using App.Platform.Forms;
using App.Platform.Forms.Helpers;
using App.Platform.Ioc;
using App.Platform.Utils;
using App.Platform.ViewModels;
using TimeSlot = Member.Base.Api.Models.Serialize.TimeSlot;
using Xamarin.Forms;
using System;

namespace Member.Base.Cells.CollectionCells
{
    [Provides(typeof(CollectionTimeslotItem))]
    public class CollectionTimeslotItem : CollectionViewCell
    {
        protected Label NameLabel { get; set; }

        protected override void SetupUI()
        {
            NameLabel = new Label { StyleClass = new[] { "TimeslotItemLabel" } };
            var separator = new BoxView();
            separator.SetStyleClass("Separator");
            var layout = new Grid { StyleClass = new[] { "TimeslotItemGrid" } };
            layout.Children.Add(NameLabel);
            layout.Children.Add(GetArrowImage(), 1, 0);
            layout.Children.Add(separator);
            Grid.SetColumnSpan(separator, 2);
            Content = layout;
        }

        protected override void OnModelUpdated(object model)
        {
            // A model that does not yield a TimeSlot.Index leaves the previous text in place.
            var timeSlot = model.GetModelFromObject<TimeSlot.Index>();
            if (timeSlot != null)
            {
                var localization = Resolver.Resolve<Localization>();
                // Equal start and end show a single time; otherwise a range such as "09:00 -
                // 10:30" is shown, in 24-hour HH:mm form using the localization culture.
                if (timeSlot.Since == timeSlot.Till)
                    NameLabel.Text = timeSlot.Since.ToClubTime().ToString("HH:mm", localization.Culture);
                else
                    NameLabel.Text = timeSlot.Since.ToClubTime().ToString("HH:mm", localization.Culture) + " - " + timeSlot.Till.ToClubTime().ToString("HH:mm", localization.Culture);
            }
        }
    }
}
