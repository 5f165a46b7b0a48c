/*
 * The cart page shows the shared cart goods as a one-column list of cart cells with minus, plus
 * and remove commands. A footer holds a button that switches edit mode and a button that opens
 * billing address selection. It reuses BaseShopPage's goods subscription but clears the toolbar,
 * so no cart button appears on the cart itself. Each change to the goods refreshes the count, and
 * a cart that becomes empty pops this page.
 */
using App.Platform.Commands;
using App.Platform.Extensions;
using App.Platform.Forms.Pages;
using App.Platform.Ioc;
using App.Platform.Services.SettingsService;
using Brasalia.Core.Api.Models.Serialize.DeliveryAddress;
using Member.Base.Api.Models.Serialize.ContentProviderProduct;
using Member.Base.Cells.CollectionCells;
using Member.Base.Pages.Settings;
using System;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ContentProviderProduct = Member.Base.Api.Models.Serialize.ContentProviderProduct;

namespace Member.Base.Pages.Shop
{
    [Provides(typeof(CartPage))]
    public class CartPage : BaseShopPage
    {
        /// <summary>
        /// Protected so that derived pages can restyle or rewire the footer buttons.
        /// </summary>
        protected Button EditModeButton;
        protected Button ProceedToPurchaseButton;

        protected override void SetupControls()
        {
            base.SetupControls();

            Title = Localization.CartPage.Title;

            EditModeButton = new Button
            {
                StyleClass = new[] { "FooterLayoutButton" },
                Text = Localization.CartPage.EditMode
            };

            // Proceeding opens billing address selection with a Billing-type intent. The cart
            // itself stays in the static ShopIntent.
            ProceedToPurchaseButton = new Button
            {
                StyleClass = new[] { "FooterLayoutButton" },
                Text = Localization.CartPage.ProceedAndPurchase,
                Command = new AsyncCommand(async () => await NavigationService.NavigateToAsync<EditBillingAddressIntent, ShopSelectBillingAddressPage>(new EditBillingAddressIntent { Type = EditBillingAddressIntentType.Billing }, true))
            };

            // Items are not selectable, so interaction happens only through the commands on each
            // cell.
            CollectionList.SelectionMode = SelectionMode.None;

            // Replaces the two- or three-column grid from the base page with a single column.
            CollectionList.ItemsLayout = new GridItemsLayout(1, ItemsLayoutOrientation.Vertical);

            CollectionList.ItemTemplate = new DataTemplate(() =>
            {
                var cartItem = Resolver.Resolve<CollectionCartItem>();
                // The height is half the screen width in device-independent units. For example, a
                // width of 1080 px at density 3 gives 360 units, which yields 180.
                cartItem.HeightRequest = (int)(DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density / 2);
                // The handlers act only when the command parameter is a product and ignore
                // anything else.
                cartItem.MinusQuantityCommand = new Command(OnMinusQuantity);
                cartItem.PlusQuantityCommand = new Command(OnPlusQuantity);
                cartItem.RemoveCommand = new Command(OnRemove);
                return cartItem;
            }).WithSelectedBackgroundColor(Color.FromHex("#C0C0C0"));

            // The list is bound to Goods on whichever ShopIntent is current when the controls are
            // set up.
            CollectionList.SetBinding(ItemsView.ItemsSourceProperty, new Binding(nameof(ShopIntent.Goods), source: ShopIntent));
        }

        protected override void SetupLayout()
        {
            base.SetupLayout();

            var grid = new Grid { StyleClass = new[] { "PageLayout" } };

            EditModeButton.Command = new Command(OnEditClicked);

            grid.Children.Add(CollectionList);
            // The footer goes in row 1, below the list in row 0.
            grid.Children.Add(new StackLayout { StyleClass = new[] { "FooterLayout" }, Children = { EditModeButton, ProceedToPurchaseButton } }, 0, 1);

            Content = grid;
        }

        protected override void SetupToolbar()
        {
            base.SetupToolbar();

            // Removes the base page's cart button along with any other toolbar elements.
            ToolbarElements.Clear();
        }

        protected virtual void OnMinusQuantity(object obj)
        {
            // Quantity never goes below 1 through this command; a product is taken out only by the
            // remove command.
            if (obj is ContentProviderProduct.Index model && model.Quantity > 1)
            {
                model.Quantity--;
            }
        }

        protected virtual void OnPlusQuantity(object obj)
        {
            if (obj is ContentProviderProduct.Index model)
            {
                model.Quantity++;
            }
        }

        private void OnRemove(object obj)
        {
            if (obj is ContentProviderProduct.Index model)
            {
                // The removal raises CollectionChanged, which reaches OnGoodsChanged below, and
                // that handler pops the page if the cart is now empty.
                ShopIntent.Goods.Remove(model);
            }
        }

        /// <summary>
        /// This is async void because it is an event handler, so it cannot return a Task.
        /// </summary>
        protected override async void OnGoodsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            base.OnGoodsChanged(sender, e);

            if (ShopIntent.Goods.Any())
            {
                UpdateCartLabel();
            }
            else
            {
                await NavigationService.PopAsync(false, true);
            }
        }

        private void OnEditClicked()
        {
            // The current mode is read from the button text. The first tap finds EditMode and
            // turns edit mode on, then shows OverviewMode; the next tap turns it off.
            bool isEditMode = EditModeButton.Text != Localization.CartPage.OverviewMode;

            // ItemsSource is the bound goods collection, so each product in the cart gets the same
            // flag.
            foreach (ContentProviderProduct.Index item in CollectionList.ItemsSource)
            {
                item.IsEditMode = isEditMode;
            }

            EditModeButton.Text = isEditMode ? Localization.CartPage.OverviewMode : Localization.CartPage.EditMode;
        }
    }
}
