/*
 * Builds a cash checkout screen with a description, the product's price, an image and a buy
 * button, stacked in a four-row grid. SetupControls creates the views and SetupLayout places them.
 * OnIntentSet fills the price once the page's intent is assigned. Pressing the button runs
 * BuyProduct inside the loading layout. BuyProduct sends a cash checkout request for the intent's
 * order id and shows a success or failure alert. On success it passes the returned order to the
 * intent's OnSuccess callback.
 */
using App.Platform.Forms.Controls;
using App.Platform.Ioc;
using Xamarin.Forms;
using App.Platform.Commands;
using System.Threading.Tasks;
using Member.Base.Api.Controllers.Shop.Payments;
using Member.Base.Api.Models.Shop.Payments.Cash.Checkout;
using System;
using App.Platform.Providers;
using App.Platform;
using App.Platform.Forms.Helpers;
using App.Platform.Utils;
using App.Platform.Exceptions;

namespace Member.Base.Pages.Payment
{
    [Provides(typeof(CashPaymentPage))]
    public class CashPaymentPage : PaymentPage
    {
        public Label DescriptionLabel { get; set; }

        public Label PriceLabel { get; set; }

        public Image MoneyImage { get; set; }

        public Button BuyButton { get; set; }

        public LoadingStackLayout BuyButtonLayout { get; set; }

        public Grid PageLayout { get; set; }

        protected override void SetupControls()
        {
            DescriptionLabel = new Label
            {
                StyleClass = new[] { "DescriptionLabel" },
                Text = Localization.CashPaymentPage.Description
            };

            PriceLabel = new Label();
            PriceLabel.SetStyleClass("PriceLabel");

            MoneyImage = new Image();
            MoneyImage.SetStyleClass("MoneyImage");

            BuyButton = new Button
            {
                StyleClass = new[] { "BuyButton" },
                Text = Localization.CreditCardPage.BuyButtonText,
            };
            // The lambda reads BuyButtonLayout only when the button is pressed, after the
            // assignment below has run. WaitFor wraps the whole purchase, including its alerts.
            BuyButton.Command = new AsyncCommand(async () => { await BuyButtonLayout.WaitFor(BuyProduct()); });

            BuyButtonLayout = new LoadingStackLayout
            {
                Children =
                {
                    BuyButton
                }
            };
        }

        protected override void SetupLayout()
        {
            base.SetupLayout();

            PageLayout = new Grid();
            PageLayout.SetStyleClass("PageLayout");
            PageLayout.Children.Add(DescriptionLabel);
            // The Add overload takes column then row, so these views fill rows 1 to 3 below the
            // description in row 0.
            PageLayout.Children.Add(PriceLabel, 0, 1);
            PageLayout.Children.Add(MoneyImage, 0, 2);
            PageLayout.Children.Add(BuyButtonLayout, 0, 3);

            Content = PageLayout;
        }

        protected override void OnIntentSet()
        {
            base.OnIntentSet();

            // A free product shows the free text and skips the price formatting below.
            if (Intent.Product.IsFree)
            {
                PriceLabel.Text = Localization.ClientServicePackagesPage.Free;
                return;
            }

            // A custom price, when set, wins over the list price.
            var price = Intent.Product.CustomPrice ?? Intent.Product.Price;
            var pretty = MoneyHelper.GetPrettyPrice(price);
            // With a discount the label shows both amounts. For example, a price of 20 and
            // MoneyOff of 5 gives the pretty form of 20, then " - ", then the pretty form of 5.
            // The subtraction is not computed.
            if (Intent.MoneyOff != null)
            {
                pretty = $"{MoneyHelper.GetPrettyPrice(price)} - {MoneyHelper.GetPrettyPrice(Intent.MoneyOff)}";
            }

            PriceLabel.Text = pretty;
        }

        private async Task BuyProduct()
        {
            try
            {
                var controller = new CashController();
                var response = await controller.CheckoutAsync(new Request
                {
                    Сash = new Request.СashHash
                    {
                        OrderId = Intent.PaymentIntent.OrderId
                    }
                });

                // Only a success status shows the success alert and calls OnSuccess. Any other
                // status falls through to the PaymentException below.
                if (response.IsSuccessStatusCode)
                {
                   
                    await DisplayAlert( Localization.CreditCardPage.CheckoutSuccessfullAlertTitle,
                        GlobalConfig.ToUpperPopUpIfConfigured(Localization.CreditCardPage.CheckoutSuccessfullAlertText),Localization.WalletPaymentPage.FailedToPurchaseAlert.ConfirmButton);
                    
                    Intent.OnSuccess?.Invoke(response.Order);
                    return;
                }

                // This exception carries the response errors into the catch below, which logs it
                // and shows the failure alert.
                throw new PaymentException("Cash Checkout Failed.", response.Errors);
            }
            catch (PaymentException e)
            {
                Resolver.Resolve<ILoggingServiceProvider>().Error(e);
                await DisplayAlert(Localization.PaymentPage.FailedToPurchaseAlert.Title,
                   GlobalConfig.ToUpperPopUpIfConfigured(Localization.PaymentPage.FailedToPurchaseAlert.Text),Localization.PaymentPage.FailedToPurchaseAlert.ConfirmButton);
            }
            catch (Exception e)
            {
                // Any other exception shows the same failure alert as a PaymentException, but
                // without the logging call.
                await DisplayAlert(Localization.PaymentPage.FailedToPurchaseAlert.Title,
                   GlobalConfig.ToUpperPopUpIfConfigured(Localization.PaymentPage.FailedToPurchaseAlert.Text),Localization.PaymentPage.FailedToPurchaseAlert.ConfirmButton);
            }
        }
    }
}
