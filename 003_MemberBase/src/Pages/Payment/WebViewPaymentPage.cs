/*
 * Runs a payment flow inside a web view and turns navigation to marker URLs into an outcome.
 * SetupControls builds the web view and a spinner, SetupLayout overlays them, and LoadPageAsync
 * copies the service client's cookies into the web view before loading the intent's redirect URL.
 * A success marker shows an alert and invokes the intent's success callback; a failure marker
 * shows an alert and pops the page.
 */
using App.Platform;
using App.Platform.Api.Network;
using App.Platform.Forms.FSS.Renderers;
using App.Platform.Ioc;
using App.Platform.Utils;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Member.Base.Pages.Payment
{
    [Provides(typeof(WebViewPaymentPage))]
    public class WebViewPaymentPage : PaymentPage
    {
        /// <summary>
        /// The markers are compared to each navigating URL by exact string equality, so a trailing
        /// change such as a query string would not match.
        /// </summary>
        public static string SuccessUrl = "http://fkl_web_view_payment_success/";
        public static string FailureUrl = "http://fkl_web_view_payment_failure/";
        public WebView WebView { get; set; }
        public ActivityIndicator Spinner { get; set; }

        protected override void SetupControls()
        {
            base.SetupControls();

            Spinner = new ActivityIndicator
            {
                IsRunning = true,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };

            WebView = new WebView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            WebView.Navigating += WebViewOnNavigating;
            // The spinner is hidden on the first completed navigation, and nothing here shows it
            // again.
            WebView.Navigated += (sender, e) => { Spinner.IsRunning = false; Spinner.IsVisible = false; };
        }

        protected virtual async void WebViewOnNavigating(object sender, WebNavigatingEventArgs args)
        {
            // Success matches either the exact marker or any URL ending with the bridge success
            // fragment; other URLs trigger nothing.
            if (args.Url == SuccessUrl || args.Url.EndsWith("payments.example/home/bridge?bridge_payload=#success"))
            {
                await DisplayAlert
                (
                    Localization.CreditCardPage.CheckoutSuccessfullAlertTitle,
                    GlobalConfig.ToUpperPopUpIfConfigured(Localization.CreditCardPage.CheckoutSuccessfullAlertText),
                    "Ok"
                );

                // The callback receives null, and unlike the failure branch this page is not
                // popped here.
                Intent.OnSuccess?.Invoke(null);
            }
            else if (args.Url == FailureUrl)
            {
                await DisplayAlert
                (
                    Localization.PaymentPage.FailedToPurchaseAlert.Title,
                    GlobalConfig.ToUpperPopUpIfConfigured(Localization.PaymentPage.FailedToPurchaseAlert.Text),
                    Localization.PaymentPage.FailedToPurchaseAlert.ConfirmButton
                );

                await NavigationService.PopAsync(false);
            }
        }

        protected override void SetupLayout()
        {
            base.SetupLayout();

            // Both children share the grid's single cell, so the spinner sits over the web view;
            // they must already exist from SetupControls.
            Content = new Grid
            {
                Children =
                {
                    WebView,
                    Spinner
                }
            };
        }

        protected override async Task LoadPageAsync()
        {
            var client = Resolver.Resolve<IServiceClient>();

            if (Device.RuntimePlatform == "Android")
            {
                var backgroundRenderer = Resolver.Resolve<ImageProperty<IBackground>>();

                // On Android, cookies are applied only once the web view's renderer is ready,
                // using the client's base URI.
                await backgroundRenderer.WaitRenderer(WebView);

                var cookieManager = Resolver.Resolve<ICookieManager>();
                cookieManager.UpdateCookies(WebView, client.BaseUri, client.CookieContainer);
            }
            else
            {
                WebView.Cookies = client.CookieContainer;
            }

            // The source is set last so that the first request already carries the cookies.
            WebView.Source = Intent.PaymentLayout.RedirectUrl;
        }
    }
}
