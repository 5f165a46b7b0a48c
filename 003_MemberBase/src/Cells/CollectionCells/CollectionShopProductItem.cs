/*
 * Shows a shop product tile with a logo image, title, price and a star toggle that sends the
 * change to the server. Image border and star area sit in the grid's first row, and title and
 * price share the second. OnModelUpdated copies name, logo, price text and starred style from a
 * product Index. OnStarClicked requests the opposite starred state and updates the model and
 * button only when the response succeeds.
 */
using App.Platform.Extensions;
using App.Platform.Forms;
using App.Platform.Forms.Controls;
using App.Platform.Forms.Helpers;
using App.Platform.Ioc;
using App.Platform.Utils;
using Member.Base.Api.Models.Serialize.ContentProviderProduct;
using Member.Base.Api.Controllers.Tags;
using Member.Base.Api.Models.Stars.Touch;
using Member.Base.Views;
using System;
using Xamarin.Forms;
using Index = Member.Base.Api.Models.Serialize.ContentProviderProduct.Index;

namespace Member.Base.Cells.CollectionCells
{
    [Provides(typeof(CollectionShopProductItem))]
    public class CollectionShopProductItem : CollectionViewCell
    {
        Grid _mainLayout;

        public Image BackImage { get; set; } = new Image();
        public Button StarButton { get; set; }
        public Label Title { get; } = new Label();
        public LoadingStackLayout LoadingLayout { get; set; }

        public Label Price { get; } = new Label();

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
            _mainLayout.SetStyleClass("ShopProductItemGrid");
            _mainLayout
                .Children
                .Add(new ContentView
                {
                    StyleClass = new[]
                    {
                        "ShopProductItemBorder"
                    },
                    Content = BackImage
                });
            // Added with no position, so it shares row 0, column 0 with the image border and draws
            // over it.
            _mainLayout
                .Children.Add(LoadingLayout);
            // Title and Price are both placed at column 0, row 1, so they overlap in that cell.
            _mainLayout.Children.Add(Title, 0, 1);
            _mainLayout.Children.Add(Price, 0, 1);

            Content = _mainLayout;
        }

        protected override void OnModelUpdated(object model)
        {
            base.OnModelUpdated(model);
            // Models that are not a product Index leave the previous content in place.
            if (model is Index product)
            {
                Title.Text = product.Name?.ToUpper();

                BackImage.SourceFromCache(product.LogoUrl, resolution: ImageResolution.Medium);

                // Price text comes from the price object's own GetPrettyPrice.
                Price.Text = product.Price.GetPrettyPrice();

                StarButton.SetStyleClass(product.Starred ? "CollectionViewButtonStarred" : "CollectionViewButtonUnStarred");
            }
        }

        /// <summary>
        /// Reads Model when clicked and requests the opposite of its current Starred value,
        /// awaiting the call through LoadingLayout.WaitFor. The model's flag and the button style
        /// are flipped only on a success status, so a failed request leaves both unchanged.
        /// </summary>
        protected async void OnStarClicked()
        {
            if (Model is Index product)
            {
                var starsController = new StarsController();
                var response = await LoadingLayout.WaitFor(starsController.StarContentProviderProduct(product.Id, !product.Starred));
                if (response.IsSuccessStatusCode)
                {
                    product.Starred = !product.Starred;
                    StarButton.SetStyleClass(product.Starred ? "CollectionViewButtonStarred" : "CollectionViewButtonUnStarred");
                }
            }
        }
    }
}
