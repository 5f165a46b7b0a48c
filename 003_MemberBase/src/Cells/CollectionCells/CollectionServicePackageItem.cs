/*
 * Shows a purchasable item, which may be a service package, top-up product or bundle, as a title
 * with a tappable price and action caption. BuyCommand and IsLoading are bindable properties. A
 * tap on the price area runs BuyCommand with the current Model, and an IsLoading change is
 * forwarded to the price area's loading state. OnModelUpdated pulls name, amount and currency from
 * whichever of the three model types it gets and hides the price area for subscribed packages.
 */
using App.Platform.Forms;
using App.Platform.Forms.Controls;
using App.Platform.Forms.Helpers;
using App.Platform.Ioc;
using App.Platform.Utils;
using App.Platform.ViewModels;
using Member.Base.Api.Models;
using Member.Base.Api.Models.Serialize.ServicePackage;
using Member.Base.Helpers;
using Member.Base.Services;
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Index = Member.Base.Api.Models.Serialize.ServicePackage.Index;

namespace Member.Base.Cells.CollectionCells
{

    [Provides(typeof(CollectionServicePackageItem))]
    public class CollectionServicePackageItem : CollectionViewCell
    {
        /// <summary>
        /// Default is null with one-way binding; the tap handler in SetupUI reads it when the tap
        /// happens.
        /// </summary>
        public static readonly BindableProperty BuyCommandProperty = BindableProperty.CreateAttached(
            nameof(BuyCommand),
            typeof(ICommand),
            typeof(CollectionServicePackageItem),
            null,
            BindingMode.OneWay);

        public ICommand BuyCommand
        {
            get => (ICommand)GetValue(BuyCommandProperty);
            set => SetValue(BuyCommandProperty, value);
        }

        /// <summary>
        /// The change callback pushes each new value to PriceStackLayout.IsLoading.
        /// </summary>
        public static readonly BindableProperty IsLoadingProperty = BindableProperty.CreateAttached(
            nameof(IsLoading),
            typeof(bool),
            typeof(CollectionServicePackageItem),
            false,
            BindingMode.OneWay,
            null,
            IsLoadingPropertyChanged);

        public bool IsLoading
        {
            get => (bool)GetValue(IsLoadingProperty);
            set => SetValue(IsLoadingProperty, value);
        }

        public Label ItemTitle { get; set; }
        public Label PriceType { get; set; }
        public Label PriceValue { get; set; }
        public LoadingStackLayout PriceStackLayout { get; set; }

        protected override void SetupUI()
        {
            ItemTitle = new Label().SetStyleClass("ItemTitleStyle");
            PriceValue = new Label().SetStyleClass("PriceValueLabelStyle");
            PriceType = new Label().SetStyleClass("PriceTypeLabelStyle");
            PriceStackLayout = new LoadingStackLayout()
            {
                Children = { PriceValue, PriceType }
            }.SetStyleClass("BuyStackLayout");

            // BuyCommand and Model are read at tap time, so the command gets the model currently
            // shown.
            PriceStackLayout.GestureRecognizers.Add(
                new TapGestureRecognizer() { Command = new Command(() => BuyCommand.Execute(Model)) });

            var grid = new Grid()
                .SetStyleClass("CollectionServicePackageItemLayout");
            grid.Children.Add(ItemTitle, 0, 0);
            grid.Children.Add(GetArrowImage(), 1, 0);
            // Shares column 1 with the arrow image; it was added later, so it draws over the
            // arrow.
            grid.Children.Add(PriceStackLayout, 1, 0);

            Content = grid;
        }

        /// <summary>
        /// Needs PriceStackLayout to have been created by SetupUI before the property changes.
        /// </summary>
        private static void IsLoadingPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((CollectionServicePackageItem)bindable).PriceStackLayout.IsLoading = (bool)newValue;
        }

        /// <summary>
        /// A model of any other type keeps these defaults: empty title and currency, price 0, Buy
        /// caption, price area visible.
        /// </summary>
        protected override void OnModelUpdated(object model)
        {
            var price = (long)0;
            var isSubscribed = false;
            var isSubscribable = false;
            var itemName = string.Empty;
            var currencyCode = string.Empty;

            if (model is Index packageItem)
            {
                var purchaseService = Resolver.Resolve<PurchaseService>();
                isSubscribed = packageItem.Subscribed == true;
                isSubscribable = packageItem.Subscribable;
                itemName = packageItem.Name;
                // For packages the currency and the amount both come from GetCorrectPrice.
                var correctPrice = packageItem.GetCorrectPrice();
                currencyCode = correctPrice.CurrencyCode;
                price = correctPrice.Amount;
            }
            else if (model is Api.Models.Serialize.TopupProduct.Index topupProduct)
            {
                price = topupProduct.Price.Amount;
                itemName = topupProduct.Name;
                currencyCode = topupProduct.Price.CurrencyCode;
            }
            else if (model is Api.Models.Serialize.Bundle.Index bundle)
            {
                price = bundle.Cost.Amount;
                itemName = bundle.Name;
                currencyCode = bundle.Cost.CurrencyCode;
            }


            ItemTitle.Text = UIConfig.ToUpperIfConfigured(itemName);
            PriceValue.Text = MoneyHelper.GetPrettyPrice(price, currencyCode);
            // Only packages can be subscribable, so top-ups and bundles always show the Buy
            // caption.
            PriceType.Text = isSubscribable ? Resolver.Resolve<Localization>().ServicePackagePage.SubscribeButtonTitle : Resolver.Resolve<Localization>().ServicePackagePage.BuyButtonTitle;

            // Only packages set isSubscribed, so a subscribed package has no price or buy tap
            // target.
            PriceStackLayout.IsVisible = !isSubscribed;
        }
    }
}
