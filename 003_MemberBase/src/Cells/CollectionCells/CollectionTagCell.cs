/*
 * Shows a tag as its image with an escaped title drawn over it. OnModelUpdated copies the name and
 * image from a tag Index.
 */
using System;
using App.Platform.Extensions;
using App.Platform.Forms;
using App.Platform.Forms.Helpers;
using App.Platform.Ioc;
using Member.Base.Views;
using Brasalia.Core.Api.Models.Serialize.Tag;
using Xamarin.Forms;
using Index = Brasalia.Core.Api.Models.Serialize.Tag.Index;

namespace Member.Base.Cells.CollectionCells
{
    [Provides(typeof(CollectionTagCell))]
    public class CollectionTagCell : CollectionViewCell
    {
        protected Grid LayoutCell;
        protected Image TagImage;

        EscapeTitleLabel _title;

        protected override void SetupUI()
        {
            LayoutCell = new Grid();
            LayoutCell.SetStyleClass("CollectionTagCellContent");

            TagImage = new Image();
            TagImage.SetStyleClass("CollectionTagCellTagImage");

            _title = new EscapeTitleLabel();

            // Both go to row 0, column 0; the title is added second, so it draws over the image.
            LayoutCell.Children.Add(TagImage);
            LayoutCell.Children.Add(_title);

            Content = LayoutCell;
        }

        protected override void OnModelUpdated(object model)
        {
            // Models that are not a tag Index leave the previous title and image in place.
            if (model is Index tag)
            {
                _title.Text = tag.Name;
                TagImage.SourceFromCache(tag.TagImageUrl, resolution: ImageResolution.Medium);
            }
        }
    }
}
