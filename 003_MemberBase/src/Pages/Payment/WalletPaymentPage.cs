/*
 * Pays for an order from the user's wallet balance. LoadPageAsync fetches the wallets, takes the
 * first, and fills a two-column grid with the balance and its expiry date. It also shows the
 * product name and price, minus any money-off amount, and the balance left after purchase. The buy
 * button runs BuyProduct, which checks out the order through the wallet controller, shows a
 * success alert and passes the resulting order to OnSuccess; failures show an alert instead.
 * SetupControls must run before SetupLayout, since the layout places the controls it creates.
 */
using App.Platform;
using App.Platform.Exceptions;
using App.Platform.Forms.Controls;
using App.Platform.Forms.Helpers;
using App.Platform.Ioc;
using App.Platform.Providers;
using App.Platform.Utils;
using Brasalia.Core.Api.Fields;
using Member.Base.Api.Controllers.Shop.Payments;
using Member.Base.Api.Controllers.Users;
using Member.Base.Api.Models.Shop.Payments.Wallet.Checkout;
using System;
using System.Threading.Tasks;
using System.Linq;
using Xamarin.Forms;

namespace Member.Base.Pages.Payment
{
    /// <summary>
    /// Related: Payment Layout -> Subscription Layout -> Wallet Checkout -> Wallet Controller 
    /// </summary>
    [Provides(typeof(WalletPaymentPage))]
    public class WalletPaymentPage : PaymentPage
    {
        private Grid _pageLayout;
        private Label _walletBalanceLabel;
        private Label _walletBalanceValueLabel;
        private Label _validUntilLabel;
        private Label _validUntilValueLabel;
        private Label _packageNameLabel;
        private Label _packageNameValueLabel;
        private Label _balanceRemainingLabel;
        private Label _balanceRemainingValueLabel;
        private Label _hintLabel;
        private Button _buyButton;
        /// <summary>
        /// Wraps the buy button so IsLoading can show progress while a checkout is running.
        /// </summary>
        private LoadingStackLayout _buyButtonLayout;

        /// <summary>
        /// Creates the labels and button; value labels in the right column get RightLabel and most
        /// captions in the left get LeftLabel, alongside each control's own style class.
        /// </summary>
        protected override void SetupControls()
        {
            base.SetupControls();

            _walletBalanceLabel = new Label
            {
                Text = Localization.WalletPaymentPage.WalletBalance,
            };

            NavigableElementHelper.SetStyleClass(_walletBalanceLabel, "WalletBalanceLabel");

            _walletBalanceValueLabel = new Label();

            NavigableElementHelper.SetStyleClass(_walletBalanceValueLabel, "WalletBalanceValueLabel");
            NavigableElementHelper.AddStyleClass(_walletBalanceValueLabel, "RightLabel");

            _validUntilLabel = new Label
            {
                Text = Localization.WalletPaymentPage.ValidUntil,
            };

            NavigableElementHelper.SetStyleClass(_validUntilLabel, "ValidUntilLabel");
            NavigableElementHelper.AddStyleClass(_validUntilLabel, "LeftLabel");

            _validUntilValueLabel = new Label();

            NavigableElementHelper.SetStyleClass(_validUntilValueLabel, "ValidUntilValueLabel");

            NavigableElementHelper.AddStyleClass(_validUntilValueLabel, "RightLabel");

            // Its text is filled with the product name in LoadPageAsync, so no fixed text is set
            // here.
            _packageNameLabel = new Label();

            NavigableElementHelper.SetStyleClass(_packageNameLabel, "PackageNameLabel");
            NavigableElementHelper.AddStyleClass(_packageNameLabel, "LeftLabel");

            _packageNameValueLabel = new Label();

            NavigableElementHelper.SetStyleClass(_packageNameValueLabel, "PackageNameValueLabel");
            NavigableElementHelper.AddStyleClass(_packageNameValueLabel, "RightLabel");

            _balanceRemainingLabel = new Label
            {
                Text = Localization.WalletPaymentPage.BalanceRemaining,
            };

            NavigableElementHelper.SetStyleClass(_balanceRemainingLabel, "BalanceRemainingLabel");
            NavigableElementHelper.AddStyleClass(_balanceRemainingLabel, "LeftLabel");

            _balanceRemainingValueLabel = new Label();

            NavigableElementHelper.SetStyleClass(_balanceRemainingValueLabel, "BalanceRemainingValueLabel");
            NavigableElementHelper.AddStyleClass(_balanceRemainingValueLabel, "RightLabel");

            _hintLabel = new Label
            {
                Text = Localization.WalletPaymentPage.Description,
            };

            NavigableElementHelper.SetStyleClass(_hintLabel, "HintLabel");

            // The command calls the async void BuyProduct, so each tap starts a checkout without
            // being awaited.
            _buyButton = new Button
            {
                Text = Localization.CreditCardPage.BuyButtonText,
                Command = new Command(BuyProduct)
            };

            NavigableElementHelper.SetStyleClass(_buyButton, "BuyButton");

            _buyButtonLayout = new LoadingStackLayout
            {
                Children = { _buyButton }
            };
        }

        /// <summary>
        /// Lays out rows 0 to 5 in two columns: balance, valid until, package, balance remaining,
        /// then the hint and buy button across both columns.
        /// </summary>
        protected override void SetupLayout()
        {
            base.SetupLayout();

            _pageLayout = new Grid();

            NavigableElementHelper.SetStyleClass(_pageLayout, "PageLayout");

            var boxView = new BoxView();

            NavigableElementHelper.SetStyleClass(boxView, "PriceBox");

            var boxView2 = new BoxView();

            NavigableElementHelper.SetStyleClass(boxView2, "GrayBox");

            var boxView3 = new BoxView();

            NavigableElementHelper.SetStyleClass(boxView3, "GrayBox");

            // Box views are added before the labels sharing their cells so they draw underneath as
            // backgrounds. The first gray box spans rows 0 and 1 across both columns, the price
            // box sits behind the balance value, and a second gray box spans row 2.
            _pageLayout.Children.Add(boxView2, 0, 0);
            _pageLayout.Children.Add(boxView, 1, 0);
            _pageLayout.Children.Add(_walletBalanceLabel, 0, 0);
            _pageLayout.Children.Add(_walletBalanceValueLabel, 1, 0);
            _pageLayout.Children.Add(_validUntilLabel, 0, 1);
            _pageLayout.Children.Add(_validUntilValueLabel, 1, 1);
            _pageLayout.Children.Add(boxView3, 0, 2);
            _pageLayout.Children.Add(_packageNameLabel, 0, 2);
            _pageLayout.Children.Add(_packageNameValueLabel, 1, 2);
            _pageLayout.Children.Add(_balanceRemainingLabel, 0, 3);
            _pageLayout.Children.Add(_balanceRemainingValueLabel, 1, 3);
            
            _pageLayout.Children.Add(_hintLabel, 0, 4);
            _pageLayout.Children.Add(_buyButtonLayout, 0, 5);

            Grid.SetColumnSpan(boxView2, 2);
            Grid.SetRowSpan(boxView2, 2);
            Grid.SetColumnSpan(boxView3, 2);
            Grid.SetColumnSpan(_hintLabel, 2);
            Grid.SetColumnSpan(_buyButtonLayout, 2);
        }

        protected override void SetupLoadingLayout()
        {
            DefaultLoadingLayout();
        }

        /// <summary>
        /// The grid built in SetupLayout becomes the page content.
        /// </summary>
        protected override void SetupLoadedLayout()
        {
            Content = _pageLayout;
        }

        /// <summary>
        /// Fills the labels from the first wallet and the intent's product; no checkout happens
        /// until the buy button is pressed.
        /// </summary>
        protected override async Task LoadPageAsync()
        {
            var wallets = await new WalletsController().IndexAsync();
            var wallet = wallets.Wallets.FirstOrDefault(); // Not multi-wallet enabled
            _walletBalanceValueLabel.Text = MoneyHelper.GetPrettyPrice(wallet.WalletBalance);
            // ExpiresAt is nullable, so a wallet with no expiry leaves this label without text;
            // otherwise it shows two-digit day and month and four-digit year separated by slashes.
            _validUntilValueLabel.Text = wallet.ExpiresAt?.ToString("dd/MM/yyyy");
            _packageNameLabel.Text = Intent.Product.Name;

            // A free product is priced as a Money with only the wallet's currency code set, so the
            // remaining balance is computed in the wallet's currency.
            var price = new Money { CurrencyCode = wallet.WalletBalance.CurrencyCode };

            if (!Intent.Product.IsFree)
            {
                // CustomPrice takes precedence over Price whenever it is not null.
                price = Intent.Product.CustomPrice ?? Intent.Product.Price;
            }

            // Example: a balance of 50 and a price of 20 leave 30.
            var balanceRemaining = wallet.WalletBalance - price;
            var packagePrice = MoneyHelper.GetPrettyPrice(price);
            
            // Money off to discount the package price.
            if (!(Intent.MoneyOff is null))
            {
                // The label shows the price and the money-off amount joined by " - ", and the
                // remaining balance uses the discounted price: with balance 50, price 20 and 5
                // off, 50 - (20 - 5) = 35.
                packagePrice = MoneyHelper.GetPrettyPrice(price) + " - " + MoneyHelper.GetPrettyPrice(Intent.MoneyOff);
                balanceRemaining = wallet.WalletBalance - (price - Intent.MoneyOff);
            }

            _packageNameValueLabel.Text = packagePrice;
            _balanceRemainingValueLabel.Text = MoneyHelper.GetPrettyPrice(balanceRemaining);
        }

        /// <summary>
        /// Called from the buy button's command; IsLoading is set at the start and cleared in
        /// finally, whether the checkout succeeds, is rejected or throws.
        /// </summary>
        private async void BuyProduct()
        {
            try
            {
                _buyButtonLayout.IsLoading = true;

                var controller = new WalletController();
                // The request carries only the order id from the intent; the amounts shown on the
                // page are not sent.
                var request = new Request
                {
                    Wallet = new Wallet
                    {
                        OrderId = Intent.PaymentIntent.OrderId
                    }
                };

                var response = await controller.CheckoutAsync(request);

                // A non-success status is turned into a PaymentException so it is logged and
                // reported by the first catch block.
                if (response.IsSuccessStatusCode == false)
                {
                    throw new PaymentException("Wallet Checkout Failed.", response.Errors);
                }

                await DisplayAlert
                (
                    Localization.CreditCardPage.CheckoutSuccessfullAlertTitle, 
                    GlobalConfig.ToUpperPopUpIfConfigured(Localization.CreditCardPage.CheckoutSuccessfullAlertText),
                    Localization.WalletPaymentPage.FailedToPurchaseAlert.ConfirmButton
                );
                // Runs after the alert is dismissed, passing the order returned by the checkout.
                Intent.OnSuccess?.Invoke(response.Order);
            }
            catch (PaymentException paymentException)
            {
                var loggingService = Resolver.Resolve<ILoggingServiceProvider>();
                loggingService.Error(paymentException);
                await DisplayAlert
                (
                    Localization.WalletPaymentPage.FailedToPurchaseAlert.Title,
                    GlobalConfig.ToUpperPopUpIfConfigured(Localization.WalletPaymentPage.FailedToPurchaseAlert.Text),
                    Localization.WalletPaymentPage.FailedToPurchaseAlert.ConfirmButton
                );
            }
            catch (Exception)
            {
                // Any other exception shows the same failure alert but is not logged.
                await DisplayAlert
                (
                    Localization.WalletPaymentPage.FailedToPurchaseAlert.Title,
                    GlobalConfig.ToUpperPopUpIfConfigured(Localization.WalletPaymentPage.FailedToPurchaseAlert.Text),
                    Localization.WalletPaymentPage.FailedToPurchaseAlert.ConfirmButton
                );
            }
            finally
            {
                _buyButtonLayout.IsLoading = false;
            }
        }
    }
}
