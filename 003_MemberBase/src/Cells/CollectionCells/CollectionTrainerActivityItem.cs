/*
 * Shows a trainer activity as a row with its service title, a navigation arrow in the second
 * column and a separator spanning both columns. SetupUI builds the row once, and OnModelUpdated
 * refreshes only the title.
 */
using App.Platform.Forms;
using App.Platform.Forms.Helpers;
using App.Platform.Ioc;
using App.Platform.Utils;
using TrainerActivity = Member.Base.Api.Models.Serialize.TrainerActivity;
using Xamarin.Forms;

namespace Member.Base.Cells.CollectionCells
{
    [Provides(typeof(CollectionTrainerActivityItem))]
    public class CollectionTrainerActivityItem : CollectionViewCell
    {
        protected Label NameLabel { get; set; }

        protected override void SetupUI()
        {
            NameLabel = new Label { StyleClass = new[] { "TrainerActivityItemLabel" } };
            var separator = new BoxView();
            separator.SetStyleClass("Separator");
            var layout = new Grid { StyleClass = new[] { "TrainerActivityItemGrid" } };
            layout.Children.Add(NameLabel);
            layout.Children.Add(GetArrowImage(), 1, 0);
            layout.Children.Add(separator);
            Grid.SetColumnSpan(separator, 2);
            Content = layout;
        }

        protected override void OnModelUpdated(object model)
        {
            var trainerActivity = model as TrainerActivity.Index;
            // The title is upper-cased only when UIConfig is set to do so; otherwise it is shown
            // as stored.
            NameLabel.Text = UIConfig.ToUpperIfConfigured(trainerActivity.Service.ServiceTitle);
        }
    }
}
