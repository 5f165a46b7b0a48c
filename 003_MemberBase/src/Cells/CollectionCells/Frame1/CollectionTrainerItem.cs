/*
 * Trainer tile for a collection. SetupUI builds a grid holding an image and a padded name label,
 * and OnModelUpdated fills both from a trainer Index model.
 */
using System.Linq;
using Member.Base.Api.Models.Serialize.Trainer;
using App.Platform.Extensions;
using App.Platform.Forms.Controls;
using App.Platform.Forms.Helpers;
using App.Platform.Ioc;
using Xamarin.Forms;

namespace Member.Base.Cells.CollectionCells.Frame1
{
    public class CollectionTrainerItem : CollectionTrainerCell
    {
        protected override void SetupUI()
        {
            LayoutCell = new Grid();
            TrainerName = new ExtendedLabel();
            LayoutCell.SetStyleClass("CollectionTrainerCellContent");

            TrainerImage = new Image();
            TrainerImage.SetStyleClass("CollectionTrainerCellImage");

            TrainerName.Padding = 5;
            TrainerName.SetStyleClass("TrainerNameLabel");

            LayoutCell.Children.Add(TrainerImage);
            LayoutCell.Children.Add(TrainerName);


            Content = LayoutCell;
        }

        protected override void OnModelUpdated(object model)
        {
            // Only a trainer Index with a positive Id updates the tile. Any other model leaves the
            // previous text and image in place.
            if (model is Index data && data.Id > default(long))
            {
                // Only the first space-separated word of the name is shown, so "First Last"
                // becomes "First". Split always returns at least one element here.
                TrainerName.Text = data.Name.Split(' ').FirstOrDefault();
                // A null Image gives a null URL through the null-conditional, and the placeholder
                // resource name is passed along with it.
                TrainerImage.SourceFromCache(data.Image?.Url, "trainer_profile_image_placeholder");
            }
        }
    }
}
