/*
 * Shows a club directory tile: a bordered, cropped background image with the club title layered
 * over it in one grid cell. Each model update fills both from a Show model and makes the cell
 * visible.
 */
using App.Platform.Extensions;
using App.Platform.Forms;
using App.Platform.Forms.Helpers;
using App.Platform.Ioc;
using Member.Base.Api.Models.Serialize.Directory;
using Xamarin.Forms;

namespace Member.Base.Cells.CollectionCells
{
    [Provides(typeof(CollectionClubDirectoryItem))]
    public class CollectionClubDirectoryItem : CollectionViewCell
    {
        private Grid _mainLayout;
        public Image BackImage { get; } = new Image();  
        public Label  Title { get; } = new Label();  

        protected override void SetupUI()
        {
            // ShouldHighLight is cleared before the layout is built.
            ShouldHighLight = false;
            
            BackImage.Aspect = Aspect.AspectFill;
            
            Title.SetStyleClass("ClubDirectoryCellItemLabel");
            
            _mainLayout = new Grid();
            _mainLayout.SetStyleClass("ClubDirectoryCellGridCell");
            // The border wraps only the image, and the title is added after it so it draws on top.
            _mainLayout.Children.Add(new ContentView()
            {
                StyleClass = new []{"ClubDirectoryCellItemBorder"},
                Content = BackImage
            });
            _mainLayout.Children.Add(Title);
            
            Content = _mainLayout;
        }

        protected override void OnModelUpdated(object model)
        {
            base.OnModelUpdated(model);
            // Only a Show makes the cell visible and refreshes it; other model types leave
            // visibility, title and image as they were.
            if (model is Show club)
            {
                IsVisible = true;
                Title.Text = club.Title;

                // The image loads through SourceFromCache at medium resolution, with null as the
                // second argument.
                BackImage.SourceFromCache(club.ImageUrl, null, ImageResolution.Medium);
            }
        }
    }
}
