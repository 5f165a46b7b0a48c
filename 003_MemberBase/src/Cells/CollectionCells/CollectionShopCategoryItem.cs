/*
 * Shows a shop category tile with a logo image, escaped title and a star toggle that sends the
 * change to the server. The image border, title and star area are placed in the same grid cell,
 * each drawn over the previous one. OnModelUpdated copies name, logo and starred style from a
 * category Index. OnStarClicked requests the opposite starred state and updates the model and
 * button only when the response succeeds.
 */
using App.Platform.Extensions;
using App.Platform.Forms;
using App.Platform.Forms.Controls;
using App.Platform.Forms.Helpers;
using App.Platform.Ioc;
using Brasalia.Core.Api.Models.Serialize.ContentProviderCategory;
using Member.Base.Api.Controllers.Tags;
using Member.Base.Api.Models.Stars.Touch;
using Member.Base.Views;
using System;
using Xamarin.Forms;
using Index = Brasalia.Core.Api.Models.Serialize.ContentProviderCategory.Index;

namespace Member.Base.Cells.CollectionCells
{
    [Provides(typeof(CollectionShopCategoryItem))]
    public class CollectionShopCategoryItem : CollectionViewCell
    {
        private Grid _mainLayout;

        public Image BackImage { get; } = new Image();
        public Button StarButton { get; set; }
        public EscapeTitleLabel Title { get; } = new EscapeTitleLabel();

        public LoadingStackLayout LoadingLayout { get; set; }

        protected override void SetupUI()
        {
            BackImage.Aspect = Aspect.AspectFill;
            StarButton = new Button
            {
                Command = new Command(OnStarClicked)
            };
            StarButton.SetStyleClass("CollectionViewButtonUnStarred");
            LoadingLayout = new LoadingStackLayout
            {
                Children =
                {
                    StarButton
                }
            };
            LoadingLayout.SetStyleClass("ShopCategoryIteLoadingLayout");

            _mainLayout = new Grid();
            _mainLayout.SetStyleClass("ShopCategoryItemGrid");
            // None of the children get a position, so all share row 0, column 0 and later ones
            // draw on top.
            _mainLayout
                .Children
                .Add(new ContentView
                {
                    StyleClass = new[]
                    {
                        "ShopCategoryItemBorder"
                    },
                    Content = BackImage
                });
            _mainLayout
                .Children
                .Add(Title);
            _mainLayout
                .Children.Add(LoadingLayout);

            Content = _mainLayout;
        }

        protected override void OnModelUpdated(object model)
        {
            base.OnModelUpdated(model);
            // Models that are not a category Index leave the previous content in place.
            if (model is Index category)
            {
                Title.Text = category.Name?.ToUpper();

                BackImage.SourceFromCache(category.LogoUrl, resolution: ImageResolution.Medium);

                StarButton.SetStyleClass(category.Starred ? "CollectionViewButtonStarred" : "CollectionViewButtonUnStarred");
            }
        }

        /// <summary>
        /// Reads Model when clicked and requests the opposite of its current Starred value,
        /// awaiting the call through LoadingLayout.WaitFor. The model's flag and the button style
        /// are flipped only on a success status, so a failed request leaves both unchanged.
        /// </summary>
        protected async void OnStarClicked()
        {
            if (Model is Index category)
            {
                var starsController = new StarsController();
                var response = await LoadingLayout.WaitFor(starsController.StarContentProviderCategory(category.Id, !category.Starred));
                if (response.IsSuccessStatusCode)
                {
                    category.Starred = !category.Starred;
                    StarButton.SetStyleClass(category.Starred ? "CollectionViewButtonStarred" : "CollectionViewButtonUnStarred");
                }
            }
        }



    }
}
