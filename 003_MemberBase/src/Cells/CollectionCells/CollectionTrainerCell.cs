/*
 * Shows a trainer as a three-column row: a round image, the name and a navigation arrow, with a
 * bottom line spanning all three columns. SetupUI builds the controls once, and OnModelUpdated
 * fills the name and image from each trainer model. Other model types are ignored and leave the
 * old contents in place.
 */
using App.Platform.Forms;
using App.Platform.Forms.Controls;
using App.Platform.Forms.Helpers;
using App.Platform.Ioc;
using App.Platform.Extensions;
using Member.Base.Api.Models.Serialize.Trainer;
using Xamarin.Forms;

namespace Member.Base.Cells.CollectionCells
{
    [Provides(typeof(CollectionTrainerCell))]
    public class CollectionTrainerCell : CollectionViewCell
    {
        protected Grid LayoutCell { get; set; }
        protected Image TrainerImage { get; set; }
        protected ExtendedLabel TrainerName { get; set; }

        protected override void SetupUI()
        {
            // Column indices used below are 0 for the image, 1 for the name and 2 for the arrow;
            // the bottom line is placed in column 0 and widened by its span.
            LayoutCell = new Grid();
            TrainerName = new ExtendedLabel();
            TrainerName.SetStyleClass("CollectionTrainerCellTitle");
            TrainerImage = new CircleImage();
            TrainerImage.SetStyleClass("CollectionTrainerCellImage");
            var bottomLine = new BoxView();
            bottomLine.SetStyleClass("HorizontalLine");
            LayoutCell.SetStyleClass("CollectionTrainerCellContent");
            LayoutCell.Children.Add(TrainerImage);
            LayoutCell.Children.Add(TrainerName, 1, 0);
            LayoutCell.Children.Add(GetArrowImage(), 2, 0);
            LayoutCell.Children.Add(bottomLine);
            Grid.SetColumnSpan(bottomLine, 3);
            Content = LayoutCell;
        }

        protected override void OnModelUpdated(object model)
        {
            var trainer = model as Index;
            if (trainer != null)
            {
                TrainerName.Text = trainer.Name;
                // Image?.Url gives null when the trainer has no image object, and the placeholder
                // name and Normal resolution are passed to SourceFromCache along with it.
                TrainerImage.SourceFromCache(trainer.Image?.Url, "trainer_profile_image_placeholder", ImageResolution.Normal);
            }
        }
    }
}
