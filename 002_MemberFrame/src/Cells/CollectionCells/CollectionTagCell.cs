/*
 * Builds the Frame tag cell as a grid where the tag image and a padded name label share one cell.
 * Both are set from a tag Index model, and any other model type is ignored.
 */
using App.Platform.Extensions;
using App.Platform.Forms.Controls;
using App.Platform.Forms.Helpers;
using App.Platform.Ioc;
using Brasalia.Core.Api.Models.Serialize.Tag;
using Xamarin.Forms;

namespace Member.Frame.Cells.CollectionCells
{
    [Provides(typeof(Member.Base.Cells.CollectionCells.CollectionTagCell))]
    public class CollectionTagCell : Member.Base.Cells.CollectionCells.CollectionTagCell
    {
        ExtendedLabel _title;

        protected override void SetupUI()
        {
            LayoutCell = new Grid();
            LayoutCell.SetStyleClass(nameof(CollectionTagCell) + "Content");

            TagImage = new Image();
            TagImage.SetStyleClass(nameof(CollectionTagCell) + nameof(Image));
            _title = new ExtendedLabel
            {
                Padding = new Thickness(10, 5)
            };
            // The title style class uses the base-layer class name, whose short name is also
            // CollectionTagCell, so it matches the prefix of the Content and Image classes.
            _title.SetStyleClass(nameof(Base.Cells.CollectionCells.CollectionTagCell) + "Title");
            LayoutCell.Children.Add(TagImage);
            LayoutCell.Children.Add(_title);

            Content = LayoutCell;
        }

        protected override void OnModelUpdated(object model)
        {
            if (model is Index index)
            {
                _title.Text = index.Name;
                TagImage.SourceFromCache(index.TagImageUrl);
            }
        }
    }
}
