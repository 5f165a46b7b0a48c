/*
 * Replaces the card used for an order. The user types a new card into CreditCardView, and the
 * update button tokenizes it through IStripe and posts a checkout for PaymentIntent's order with
 * that token. PaymentIntent and OnSuccess are expected to be set by whoever navigates here, as
 * CreditCardPage does, before the button is used. A 3D Secure error opens a modal web view, and
 * its completion triggers a confirm call with the token kept in _paymentIntentToken. On success in
 * either path the page shows an alert, pops itself and passes the order to OnSuccess, while errors
 * are logged and reported with a fixed message.
 */
using App.Platform;
using App.Platform.Exceptions;
using App.Platform.Forms.Controls;
using App.Platform.Forms.Pages;
using App.Platform.Ioc;
using App.Platform.Providers;
using App.Platform.Services.PaymentsService;
using Member.Base.Api.Models;
using Member.Base.Api.Models.Serialize.Order;
using Member.Base.Api.Models.Shop.Payments.Stripe.Confirm;
using Member.Base.Pages.Settings;
using Member.Base.Views;
using System;
using System.Linq;
using System.Threading.Tasks;
using Member.Base.Api.Controllers.Shop.Payments;
using Member.Base.Api.Models.Serialize;
using Stripe;
using Xamarin.Forms;
using PaymentIntent = Member.Base.Api.Models.PaymentIntent;

namespace Member.Base.Pages.Payment
{
    [Provides(typeof(EditCreditCardPage))]
    public class EditCreditCardPage : AsyncContentPageWithIntent<EmptyIntent>
    {
        /// <summary>
        /// Set by On3DSecureHandler and read later by WebView3DSecureHandler when the web view
        /// completes.
        /// </summary>
        private string _paymentIntentToken;

        public Label DescriptionLabel { get; set; }
        public Button UpdateButton { get; set; }
        public LoadingStackLayout UpdateButtonLayout { get; set; }
        public CreditCardView CreditCardView { get; set; }

        /// <summary>
        /// Order to check out. If it is left null, reading OrderId throws inside the try and ends
        /// in the generic update error alert.
        /// </summary>
        public PaymentIntent PaymentIntent { get; set; }
        /// <summary>
        /// Called with the purchased order once a checkout or a 3D Secure confirmation succeeds,
        /// after this page has been popped.
        /// </summary>
        public Action<Purchased> OnSuccess { get; set; }

        protected override void SetupControls()
        {
            DescriptionLabel =
                new Label {
                    ClassId = "Description",
                    StyleClass = new [] { "ScrollViewStackLayoutLabelDescription" },
                    Text = Localization.EditCreditCardPage.Description
                };
            
            UpdateButton = new Button
            {
                ClassId = "Update",
                StyleClass = new [] { "ScrollViewUpdate" },
                Text = Localization.EditCreditCardPage.UpdateButtonText
            };
            
            // Despite its name, this command runs UpdateCard.
            UpdateButton.Command = new Command(BuyProductWithProgressIndicator);

            UpdateButtonLayout = new LoadingStackLayout
            {
                Children = { UpdateButton }
            };

            // The lambda reads Content only when invoked, so SetupLayout must have assigned the
            // ScrollView by then. It centres the update button once the card details are complete.
            CreditCardView = new CreditCardView
            {
                CardInfoFilled = () => (Content as ScrollView).ScrollToAsync(UpdateButton, ScrollToPosition.Center, true)
            };
            
            // Billing subscriptions are initialised once here, when the controls are created,
            // rather than on each appearance.
            CreditCardView.InitBillingEntriesSubscriptions();
        }

        protected override void SetupLayout()
        {
            var contentScrollView = new ScrollView
            {
                Content = new StackLayout
                {
                    StyleClass = new [] { "ScrollViewStackLayout" },
                    Children = {
                        DescriptionLabel,
                        new StackLayout {
                            StyleClass = new [] { "ScrollViewStackLayoutStackLayout" },
                            Children = {
                                CreditCardView
                            }
                        },
                        UpdateButtonLayout,
                        
                    }
                }
            };
                

            Content = contentScrollView;
        }
        
        protected override void OnAppearing()
        {
            base.OnAppearing();

            IsSwipeBackAllowed = false;
        }

        protected async void BuyProductWithProgressIndicator()
        {
            IOSHideKeyboard.Invoke();

            // The loading state spans the whole update, including awaited alerts and navigation,
            // and is cleared when UpdateCard returns.
            UpdateButtonLayout.IsLoading = true;
            await UpdateCard();
            UpdateButtonLayout.IsLoading = false;
        }

        private async Task UpdateCard()
        {
            // The catch blocks only record the exception, so that logging and the alert are done
            // once after the try.
            Exception errorException = null;

            try
            {
                // The four number entries are joined in order, e.g. "1111", "2222", "3333" and
                // "4444" become "1111222233334444". There is no stored-card path here, so a token
                // is requested on every update.
                var cardNumber = CreditCardView.CardNumberEntry1.Text +
                                 CreditCardView.CardNumberEntry2.Text +
                                 CreditCardView.CardNumberEntry3.Text +
                                 CreditCardView.CardNumberEntry4.Text;
                // Unparsable or empty month and year text becomes 0 rather than throwing.
                long.TryParse(CreditCardView.CardExpirationDateMonth.Text, out var cardExpirationMonth);
                long.TryParse(CreditCardView.CardExpirationDateYear.Text, out var cardExpirationYear);
                var token = await Resolver.Resolve<IStripe>().CreatePaymentMethodToken(cardNumber, cardExpirationMonth, cardExpirationYear, CreditCardView.CardCVC.Text);

                // A null token stops here with an alert, and no checkout is attempted.
                if (token == null)
                {
                    await DisplayAlert(Localization.SettingsEditBillingAddressPage.Error, GlobalConfig.ToUpperPopUpIfConfigured(Localization.CreditCardPage.ErrorFailedToCreateStripeToken), "OK");
                    return;
                }

                // Only the new token is sent, with no stored card id.
                var response = await new StripeController().CheckoutAsync(new Api.Models.Shop.Payments.Stripe.Checkout.Request
                {
                    Stripe = new Api.Models.Shop.Payments.Stripe.Checkout.Request.StripeHash
                    {
                        OrderId = PaymentIntent.OrderId,
                        PaymentMethodToken = token
                    }
                });

                if (response.IsSuccessStatusCode)
                {
                    await DisplayAlert(Localization.EditCreditCardPage.UpdateSuccessfullAlertTitle,
                        GlobalConfig.ToUpperPopUpIfConfigured(Localization.EditCreditCardPage.UpdateSuccessfullAlertText),
                        Localization.EditCreditCardPage.Ok);

                    // Popped after the success alert is dismissed and before OnSuccess is invoked.
                    await NavigationService.PopAsync(isModal:false, animated: true);
                    OnSuccess?.Invoke(response.Order);
                }
                else if (response.Errors?.FirstOrDefault(
                             index => index.Type == Brasalia.Core.Api.Models.Serialize.Error.Index.TypeEnum._3DSecure_Required)
                         is { } error3DSecure)
                {
                    // A 3D Secure requirement in the errors hands off to the web flow, and
                    // completion then happens in WebView3DSecureHandler.
                    await On3DSecureHandler(error3DSecure);
                }
                else
                {
                    // Other failures, including a missing errors list, are thrown as a
                    // PaymentException and handled by the catches below.
                    throw new PaymentException("Stripe Checkout Failed.", response.Errors);
                }
            }
            catch (PaymentException exception)
            {
                errorException = exception;
            }
            catch (StripeException exception)
            {
                errorException = exception;
            }
            catch (Exception exception)
            {
                errorException = exception;
            }

            if (errorException != null)
            {
                Resolver.Resolve<ILoggingServiceProvider>().Error(errorException);

                // The alert shows a fixed localized update error rather than the exception's
                // message, which is only logged.
                await DisplayAlert(
                    Localization.SettingsEditBillingAddressPage.Error,
                    GlobalConfig.ToUpperPopUpIfConfigured(Localization.EditCreditCardPage.ErrorDuringUpate),
                    Localization.EditCreditCardPage.Ok);
            }
        }

        private async Task On3DSecureHandler(Api.Models.Serialize.Error.StripeErrorIndex error)
        {
            // Kept in the field because the confirmation happens in a later Navigated event.
            _paymentIntentToken = error.Options.PaymentIntentToken;

            var paymentLayout = new PaymentPageIntent {PaymentLayout = new PaymentLayout {RedirectUrl = error.Options.StripeUrl}};
            var paymentPage = await NavigationService.PushModalAsync<PaymentPageIntent, WebViewPaymentPage>(paymentLayout);
            // The handler is attached to the pushed web view page after PushModalAsync returns it.
            paymentPage.WebView.Navigated += WebView3DSecureHandler;
        }

        private async void WebView3DSecureHandler(object sender, WebNavigatedEventArgs args)
        {
            try
            {
                // Every navigation raises this event, and only the 3D Secure completion address
                // leads to confirmation.
                if (args.Url.Contains("hooks.stripe.com/3d_secure/complete"))
                {
                    // The web view is dismissed before confirming, so the later alerts and the pop
                    // act on this page.
                    await NavigationService.PopModalAsync();

                    var confirmResponse = await new StripeController().ConfirmAsync(new Api.Models.Shop.Payments.Stripe.Confirm.Request
                    {
                        Stripe = new Api.Models.Shop.Payments.Stripe.Confirm.Request.StripeHash
                        {
                            OrderId = PaymentIntent.OrderId,
                            PaymentIntentToken = _paymentIntentToken
                        }
                    });

                    if (confirmResponse.IsSuccessStatusCode)
                    {
                        await DisplayAlert(Localization.CreditCardPage.CheckoutSuccessfullAlertTitle,
                            GlobalConfig.ToUpperPopUpIfConfigured(Localization.CreditCardPage.CheckoutSuccessfullAlertText),
                            Localization.SettingsEditBillingAddressPage.Ok);

                        // As in UpdateCard, this page is popped before the confirmed order is
                        // passed to OnSuccess.
                        await NavigationService.PopAsync(isModal: false, animated: true);
                        OnSuccess?.Invoke(confirmResponse.Order);
                    }
                    else
                    {
                        throw new PaymentException("Stripe Checkout Failed.", confirmResponse.Errors);
                    }
                }
            }
            catch (Exception exception)
            {
                // Being async void, the handler must catch here or exceptions would escape to the
                // event source. Any failure, including the thrown PaymentException, gets the same
                // fixed message.
                Resolver.Resolve<ILoggingServiceProvider>().Error(exception);
                
                await DisplayAlert(Localization.SettingsEditBillingAddressPage.Error,
                    GlobalConfig.ToUpperPopUpIfConfigured(Localization.CreditCardPage.ErrorDuringServicePackageCheckout),
                    Localization.SettingsEditBillingAddressPage.Ok);
            }
        }
    }
}
