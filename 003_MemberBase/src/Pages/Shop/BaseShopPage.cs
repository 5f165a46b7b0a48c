/*
 * Shop pages share one static cart: a ShopIntent that holds the selected category, the selected
 * item and a reorderable collection of goods. BaseShopPage shows products in a grid. It adds a
 * toolbar cart button whose label shows how many goods are in the cart, and whose icon style
 * changes when that label has text. Setting an intent replaces the static ShopIntent, so CartPage
 * and later shop pages work on the same cart. While the page is visible it listens to the goods
 * collection and sets the quantity of each added item to 1.
 */
using App.Platform.Api;
using App.Platform.Commands;
using App.Platform.Forms.Controls;
using App.Platform.Forms.Helpers;
using App.Platform.Forms.Pages;
using App.Platform.Ioc;
using App.Platform.Services.SettingsService;
using App.Platform.Utils;
using Brasalia.Core.Api.Models.Serialize.ContentProviderCategory;
using Member.Base.Api.Models.ContentProviderProducts.Index;
using Member.Base.Api.Models.Serialize.ContentProviderProduct;
using Member.Base.Cells.CollectionCells;
using Member.Base.Pages.Settings;
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ContentProviderCategory = Brasalia.Core.Api.Models.Serialize.ContentProviderCategory;
using ContentProviderProduct = Member.Base.Api.Models.Serialize.ContentProviderProduct;

namespace Member.Base.Pages.Shop
{
    /// <summary>
    /// Carries the category, item and cart selections from one shop page to the next.
    /// </summary>
    public class ShopIntent : EmptyIntent
    {
        public ContentProviderCategory.Index SelectedCategory { get; set; }
        public ContentProviderProduct.Index SelectedItem { get; set; }
        /// <summary>
        /// Get-only and created with the intent, so the cart can only be swapped by replacing the
        /// whole intent.
        /// </summary>
        public ReorderedObservableCollection<ContentProviderProduct.Index> Goods { get; } = new ReorderedObservableCollection<ContentProviderProduct.Index>();
    }

    public class BaseShopPage : AsyncBaseListViewPageWithIntent<ShopIntent, CollectionShopCategoryItem>
    {
        /// <summary>
        /// Static and shared by every shop page. It starts as an empty intent, so the cart count
        /// and cart tap work before any intent has been set.
        /// </summary>
        public static ShopIntent ShopIntent { get; private set; } = new ShopIntent();

        private Label _cartLabel;
        private TintImage _cartImage;

        protected override bool UseCollectionView { get => true; }
        protected override bool EnableStarButton { get => true; }
        /// <summary>
        /// Tablets get 3 columns and every other idiom gets 2.
        /// </summary>
        private int ItemsInRow => Device.Idiom == TargetIdiom.Tablet ? 3 : 2;

        protected override void SetupControls()
        {
            base.SetupControls();

            // These are created here because SetupToolbar styles them and adds them to the cart
            // button, so they must exist before it runs.
            _cartLabel = new Label();
            _cartImage = new TintImage();

            CollectionList.ItemsLayout = new GridItemsLayout(ItemsInRow, ItemsLayoutOrientation.Vertical);
        }

        protected override void SetupToolbar()
        {
            base.SetupToolbar();

            var cartButton = new Grid { StyleClass = new[] { "ToolbarLayoutCartButton" }, GestureRecognizers = { new TapGestureRecognizer { Command = new AsyncCommand(OnCartClicked) } } };

            _cartLabel.StyleClass = new[] { "ToolbarLayoutCartButtonLabel" };

            cartButton.Children.Add(_cartImage);
            cartButton.Children.Add(_cartLabel);

            _cartLabel.TranslationY = 2;

            ToolbarElements.Add(cartButton);

            // The icon reacts to the label's text: any count switches it to the active style, and
            // the empty string from UpdateCartLabel switches it back.
            _cartLabel.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(Label.Text))
                {
                    _cartImage.StyleClass = new string[] { string.IsNullOrWhiteSpace(_cartLabel.Text) ? "ToolbarLayoutCartButtonTintImage" : "ToolbarLayoutCartButtonTintImageActive" };
                }
            };
        }

        protected override void OnIntentSet()
        {
            // From this point every page that reads the static intent, including CartPage, uses
            // this page's cart.
            ShopIntent = Intent;
            UpdateCartLabel();
        }

        private async Task OnCartClicked()
        {
            // When the cart is empty, tapping the cart button does nothing.
            if (ShopIntent.Goods.Any())
            {
                await NavigationService.NavigateToAsync<ShopIntent, CartPage>(ShopIntent, true);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            UpdateCartLabel();

            // Subscribing on appearing and unsubscribing on disappearing keeps hidden pages from
            // reacting to cart changes, and keeps repeated appearances from adding duplicate
            // handlers.
            ShopIntent.Goods.CollectionChanged += OnGoodsChanged;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            ShopIntent.Goods.CollectionChanged -= OnGoodsChanged;
        }

        /// <summary>
        /// Only additions are handled here: every newly added product has its quantity reset to 1.
        /// Removals and reorders change nothing.
        /// </summary>
        protected virtual void OnGoodsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (ContentProviderProduct.Index item in e.NewItems)
                {
                    item.Quantity = 1;
                }
            }
        }

        protected void UpdateCartLabel()
        {
            // For example, 3 goods show "3", and an empty cart shows an empty string rather than
            // "0".
            _cartLabel.Text = ShopIntent.Goods.Count > 0 ? ShopIntent.Goods.Count.ToString() : string.Empty;
        }
    }
}
