/*
 * Runs the credit card checkout for an order. On appearing, it loads the user's profile to learn
 * whether a card is already stored. The buy button then either tokenizes the card typed into
 * CreditCardView through IStripe or reuses the stored card's id, and posts the order to
 * StripeController.CheckoutAsync. A 3D Secure error opens a modal web view, and its Navigated
 * handler later confirms the payment using the token kept in _paymentIntentToken. Success in
 * either path shows an alert and hands the resulting order to Intent.OnSuccess, while failures are
 * logged and shown in an alert.
 */
using App.Platform;
using App.Platform.Api.Controllers.Users;
using App.Platform.Exceptions;
using App.Platform.Forms.Controls;
using App.Platform.Forms.Pages;
using App.Platform.Ioc;
using App.Platform.Providers;
using App.Platform.Services.PaymentsService;
using Brasalia.Core.Api.Models.Profile.Show;
using Member.Base.Api.Controllers.Shop.Payments;
using Member.Base.Api.Controllers.Users;
using Member.Base.Api.Models;
using Member.Base.Api.Models.CreditCards.Update;
using Member.Base.Api.Models.Profile;
using Member.Base.Api.Models.Serialize.Order;
using Member.Base.Api.Models.Shop.Payments.Stripe.Checkout;
using Member.Base.Api.Models.Shop.Payments.Stripe.Confirm;
using Member.Base.Pages.Settings;
using Member.Base.Pages.Shop;
using Member.Base.Views;
using Stripe;
using System;
using System.Linq;
using System.Threading.Tasks;
using Brasalia.Core.Api.Models.Serialize.CreditCard;
using Member.Base.Api.Models.Serialize;
using Xamarin.Forms;
using ProfileController = App.Platform.Api.Controllers.Users.ProfileController;

namespace Member.Base.Pages.Payment
{
    [Provides(typeof(CreditCardPage))]
    public class CreditCardPage : PaymentPage
    {
        /// <summary>
        /// Payment intent token taken from the 3D Secure error. On3DSecureHandler saves it so that
        /// WebView3DSecureHandler can send it to ConfirmAsync after the web view completes.
        /// </summary>
        private string _paymentIntentToken;

        public Label DescriptionLabel { get; set; }
        public Button BuyButton { get; set; }
        public LoadingStackLayout BuyButtonLayout { get; set; }
        public CreditCardView CreditCardView { get; set; }
        public Button EditStoredCardButton { get; set; }
        public StackLayout StackContent { get; set; }
        /// <summary>
        /// Card stored on the user's profile, set in OnAppearing. Null means no stored card, and
        /// BuyProduct then tokenizes the entered card instead of sending this card's Id.
        /// </summary>
        public Brasalia.Core.Api.Models.Serialize.CreditCard.Index CreditCard { get; set; }
        
        protected override void SetupToolbar()
        {
            // Base toolbar setup runs first so that EditStoredCardButton can be inserted at the
            // front of the already built ToolbarElements.
            base.SetupToolbar();
            
            // Starts hidden, and OnAppearing shows it only once the profile reports a stored card.
            EditStoredCardButton = new Button
            {
                IsVisible = false,
                StyleClass = new [] { "ToolbarLayoutEditCardButton" },
                Command = new Command(async () =>
                {   
                    var result = await DisplayAlert(null, GlobalConfig.ToUpperPopUpIfConfigured(Localization.CreditCardPage.EditCardMessage), Localization.CreditCardPage.EditCardYes, Localization.CreditCardPage.EditCardNo); 
                    // Only a confirmed dialog navigates. The edit page receives this page's
                    // PaymentIntent and OnSuccess, so it checks out the same order and reports the
                    // result to the same callback.
                    if (result)
                    {
                        await NavigationService.NavigateToAsync<EditCreditCardPage>(page =>
                        {
                            page.PaymentIntent = Intent.PaymentIntent;
                            page.OnSuccess = Intent.OnSuccess;
                        }, isModal: true);
                    }
                })
            };

            ToolbarElements.Insert(0, EditStoredCardButton);
        }
        
        protected override void SetupControls()
        {
            DescriptionLabel = 
                new Label { 
                    StyleClass = new [] { "ScrollViewStackLayoutLabelDescription" },
                    Text = Localization.CreditCardPage.Description
                };
            
            BuyButton = new Button
            {
                StyleClass = new [] { "ScrollViewButtonBuy" },
                Text = Localization.CreditCardPage.BuyButtonText,
                ClassId = "Buy"
            };
            
            BuyButton.Command = new Command(BuyProductWithProgressIndicator);

            BuyButtonLayout = new LoadingStackLayout
            {
                Children = { BuyButton }
            };

            // The callback reads Content and StackContent only when invoked, so SetupLayout must
            // have assigned both by then. It scrolls to the end of the stack so the buy button
            // comes into view once the card details are complete.
            CreditCardView = new CreditCardView
            {
                CardInfoFilled = () => (Content as ScrollView).ScrollToAsync(StackContent, ScrollToPosition.End, true)
            };
        }

        protected override void SetupLayout()
        {
            var descriptionLayout =
                new StackLayout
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
                        BuyButtonLayout,
                    }
                };
                
            // Kept in a property because the CardInfoFilled callback of CreditCardView scrolls to
            // it.
            StackContent = descriptionLayout;
                

            Content = new ScrollView
            {
                Content = StackContent
            };
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            IsSwipeBackAllowed = false;
            
            // The loading state wraps the profile request and is cleared at the end whether or not
            // the request succeeded. On failure no card is shown and billing subscriptions are not
            // initialised.
            BuyButtonLayout.IsLoading = true;
            var profileResponse = await new ProfileController().ShowAsync();

            if (profileResponse.IsSuccessStatusCode)
            {
                CreditCard = profileResponse.User?.CreditCard;
                if (CreditCard != null)
                {
                    EditStoredCardButton.IsVisible = true;
                    // Takes the last space-separated word of the card title, e.g. the title "A B
                    // C" gives "C". A null title gives an empty string.
                    var userFirstName = CreditCard.Title?.Split(' ').LastOrDefault() ?? string.Empty;
                    CreditCardView.ShowSavedCreditCard(userFirstName);
                }

                // Called on every successful profile load, whether or not a card is stored.
                CreditCardView.InitBillingEntriesSubscriptions();
            }
            BuyButtonLayout.IsLoading = false;
        }

        private async void BuyProductWithProgressIndicator()
        {
            IOSHideKeyboard.Invoke();
            
            // The loading indicator stays on for the whole purchase, including any alerts
            // BuyProduct awaits, and is cleared after it returns. BuyProduct handles errors from
            // its checkout steps internally.
            BuyButtonLayout.IsLoading = true;
            await BuyProduct();
            BuyButtonLayout.IsLoading = false;
        }

        private async Task BuyProduct()
        {
            // Each catch below only records the exception, so that logging and the error alert
            // happen once after the try.
            Exception errorException = null;
            try
            {
                string token = null;
                // Without a stored card, the four number entries are concatenated, e.g. "1111",
                // "2222", "3333" and "4444" give "1111222233334444". The result is sent with the
                // expiry and CVC to IStripe to get a payment method token.
                if (CreditCard == null)
                {
                    var cardNumber = CreditCardView.CardNumberEntry1.Text +
                                     CreditCardView.CardNumberEntry2.Text +
                                     CreditCardView.CardNumberEntry3.Text +
                                     CreditCardView.CardNumberEntry4.Text;
                    // Unparsable or empty text leaves the value at 0. For example, "07" parses to
                    // 7 but "ab" gives 0, and the tokenizer then receives 0.
                    long.TryParse(CreditCardView.CardExpirationDateMonth.Text, out var cardExpirationMonth);
                    long.TryParse(CreditCardView.CardExpirationDateYear.Text, out var cardExpirationYear);
                    token = await Resolver.Resolve<IStripe>().CreatePaymentMethodToken(cardNumber, cardExpirationMonth,
                        cardExpirationYear,
                        CreditCardView.CardCVC.Text);

                    // A null token ends the purchase with an alert before any checkout request is
                    // made.
                    if (token == null)
                    {
                        await DisplayAlert(Localization.SettingsEditBillingAddressPage.Error,
                            GlobalConfig.ToUpperPopUpIfConfigured(Localization.CreditCardPage
                                .ErrorFailedToCreateStripeToken), "Ok");
                        return;
                    }
                }

                // A new card sends its token and no card id, while a stored card sends its Id and
                // no token.
                var response = await new StripeController().CheckoutAsync(new Api.Models.Shop.Payments.Stripe.Checkout.Request
                {
                    Stripe = new Api.Models.Shop.Payments.Stripe.Checkout.Request.StripeHash
                    {
                        OrderId = Intent.PaymentIntent.OrderId,
                        PaymentMethodToken = token,
                        CreditCardId = CreditCard?.Id
                    }
                });

                if (response.IsSuccessStatusCode)
                {
                    // After a successful checkout with a newly entered card, the same token is
                    // passed to CreditCardsController.UpdateAsync.
                    if (CreditCard == null)
                    {
                        await new CreditCardsController().UpdateAsync(new Api.Models.CreditCards.Update.Request
                        {
                            Stripe = new Api.Models.CreditCards.Update.Request.StripeHash
                            {
                                Token = token
                            }
                        });
                    }

                    await DisplayAlert(Localization.CreditCardPage.CheckoutSuccessfullAlertTitle,
                        GlobalConfig.ToUpperPopUpIfConfigured(Localization.CreditCardPage.CheckoutSuccessfullAlertText),
                        Localization.SettingsEditBillingAddressPage.Ok);

                    // The order from the checkout response is handed to the caller's callback, if
                    // one is set.
                    Intent.OnSuccess?.Invoke(response.Order);
                }
                else if (response.Errors?.FirstOrDefault(
                    index => index.Type == Brasalia.Core.Api.Models.Serialize.Error.Index.TypeEnum._3DSecure_Required)
                    is { } error3DSecure)
                {
                    // A failed response whose errors include a 3D Secure requirement starts web
                    // authentication instead of failing. The purchase then completes later in
                    // WebView3DSecureHandler.
                    await On3DSecureHandler(error3DSecure);
                }
                else
                {
                    // Any other failure, including a null Errors list, becomes a PaymentException
                    // carrying the server errors and is caught below.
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
            catch(Exception exception)
            {
                errorException = exception;
            }

            if (errorException != null)
            {
                Resolver.Resolve<ILoggingServiceProvider>().Error(errorException);
                // The exception is logged, and its own Message is what the user sees.
                await DisplayAlert(this.Localization.SettingsEditBillingAddressPage.Error,
                    GlobalConfig.ToUpperPopUpIfConfigured(errorException.Message), this.Localization.SettingsEditBillingAddressPage.Ok);
            }
        }

        private async Task On3DSecureHandler(Api.Models.Serialize.Error.StripeErrorIndex error)
        {
            // Saved for WebView3DSecureHandler, which runs on a later navigation event.
            _paymentIntentToken = error.Options.PaymentIntentToken;

            var paymentLayout = new PaymentPageIntent {PaymentLayout = new PaymentLayout {RedirectUrl = error.Options.StripeUrl}};
            // The web view page is pushed modally with Stripe's redirect URL, and the handler is
            // attached after the push returns the page.
            var paymentPage = await NavigationService.PushModalAsync<PaymentPageIntent, WebViewPaymentPage>(paymentLayout);
            paymentPage.WebView.Navigated += WebView3DSecureHandler;
        }

        private async void WebView3DSecureHandler(object sender, WebNavigatedEventArgs args)
        {
            try
            {
                // Navigated fires for every page the web view loads. Only the 3D Secure completion
                // address triggers the confirmation, and other navigations are ignored.
                if (args.Url.Contains("hooks.stripe.com/3d_secure/complete"))
                {
                    // The modal web view is closed before confirming, so the alerts that follow
                    // appear over this page.
                    await NavigationService.PopModalAsync();

                    // Confirmation uses the intent's order id and the token saved by
                    // On3DSecureHandler.
                    var confirmResponse = await new StripeController().ConfirmAsync(new Api.Models.Shop.Payments.Stripe.Confirm.Request
                    {
                        Stripe = new Api.Models.Shop.Payments.Stripe.Confirm.Request.StripeHash
                        {
                            OrderId = Intent.PaymentIntent.OrderId,
                            PaymentIntentToken = _paymentIntentToken
                        }
                    });

                    if (confirmResponse.IsSuccessStatusCode)
                    {
                        await DisplayAlert(Localization.CreditCardPage.CheckoutSuccessfullAlertTitle,
                            GlobalConfig.ToUpperPopUpIfConfigured(Localization.CreditCardPage.CheckoutSuccessfullAlertText),
                            Localization.SettingsEditBillingAddressPage.Ok);

                        Intent.OnSuccess?.Invoke(confirmResponse.Order);
                    }
                    else
                    {
                        // A failed confirmation is thrown so that the catch below logs it and
                        // shows a fixed checkout error message.
                        throw new PaymentException("Stripe Checkout Failed.", confirmResponse.Errors);
                    }
                }
            }
            catch (Exception exception)
            {
                // The handler is async void, so this catch keeps exceptions from escaping to the
                // event source. Unlike BuyProduct, the user sees a fixed localized message rather
                // than the exception text.
                Resolver.Resolve<ILoggingServiceProvider>().Error(exception);
                await DisplayAlert(Localization.SettingsEditBillingAddressPage.Error,
                    GlobalConfig.ToUpperPopUpIfConfigured(Localization.CreditCardPage.ErrorDuringServicePackageCheckout),
                    Localization.SettingsEditBillingAddressPage.Ok);
            }
        }
    }
}
