/*
 * Gives an announcement category cell its Frame layout. SetupUI builds a grid with a cached image
 * and a padded title label. OnModelUpdated fills both from an announcement category model.
 */
using App.Platform.Extensions;
using App.Platform.Forms.Controls;
using App.Platform.Forms.Helpers;
using App.Platform.Ioc;
using Xamarin.Forms;

namespace Member.Frame.Cells.CollectionCells
{
    /// <summary>
    /// The Provides attribute names the base-layer cell type that this class is offered for through
    /// the IoC container.
    /// </summary>
    [Provides(typeof(Member.Base.Cells.CollectionCells.CollectionAnnouncementCategoryCell))]
    public class CollectionAnnouncementCategoryCell : Member.Base.Cells.CollectionCells.CollectionAnnouncementCategoryCell
    {
        ExtendedLabel _title;

        protected override void SetupUI()
        {
            LayoutCell = new Grid();
            LayoutCell.SetStyleClass(nameof(CollectionAnnouncementCategoryCell) + "Content");
            AnnouncementImage = new Image();
            AnnouncementImage.SetStyleClass(nameof(CollectionAnnouncementCategoryCell) + nameof(Image));
            _title = new ExtendedLabel
            {
                Padding = new Thickness(10, 5)
            };
            _title.SetStyleClass(nameof(CollectionAnnouncementCategoryCell) + "Title");
            // Both children go into the grid's first cell, so the title is drawn over the image;
            // the order they are added decides which one is on top.
            LayoutCell.Children.Add(AnnouncementImage);
            LayoutCell.Children.Add(_title);

            Content = LayoutCell;
        }

        protected override void OnModelUpdated(object model)
        {
            // Any other model type is ignored, and the cell keeps its previous title and image.
            if (model is Brasalia.Core.Api.Models.Serialize.AnnouncementCategory.Index announcementCategory)
            {
                _title.Text = announcementCategory.Title;
                AnnouncementImage.SourceFromCache(announcementCategory.LogoUrl);
            }
        }
    }
}
