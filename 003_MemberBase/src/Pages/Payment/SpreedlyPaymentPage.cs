/*
 * Runs a Spreedly Express card checkout for an order inside the inherited web view. LoadPageAsync
 * opens the server's init flow for the order, passing the payment provider and the app's URL
 * scheme. WebViewOnNavigating then waits for a navigation to that scheme with path
 * /spreedly_express and acts on its status query value. An ok status shows the success alert and
 * calls OnSuccess with null, closed pops the page, and anything else is logged and shown as a
 * failure.
 */
using App.Platform;
using App.Platform.Exceptions;
using App.Platform.Ioc;
using App.Platform.Providers;
using App.Platform.Extensions;
using System;
using System.Threading.Tasks;
using System.Web;
using Xamarin.Forms;
using App.Platform.Services;

namespace Member.Base.Pages.Payment
{
    [Provides(typeof(SpreedlyPaymentPage))]
    public class SpreedlyPaymentPage : WebViewPaymentPage
    {
        protected override void OnPageLoading()
        {
            Title = "GLOBALPAYMENTS";
        }

        protected override async Task LoadPageAsync()
        {
            await base.LoadPageAsync();
            
            var conf = Resolver.Resolve<IConfiguration>();
            string provider = Intent.PaymentLayout.PaymentProvider.ToEnumString();
            // url_schema gives the hosted flow the app-scheme URL to navigate to when it finishes,
            // which is what WebViewOnNavigating matches.
            string url = $"{conf.BaseUrl}/api/mobile/spreedly_express/init_flow/{Intent.PaymentIntent.OrderId}?payment_provider={provider}&url_schema={conf.UrlScheme}";
            WebView.Source = url;
        }

        protected override async void WebViewOnNavigating(object sender, WebNavigatingEventArgs args)
        {
            var conf = Resolver.Resolve<IConfiguration>();

            try
            {
                var uri = new Uri(args.Url);
                var query = HttpUtility.ParseQueryString(uri.Query);

                // Navigations that are not the app-scheme return URL are ignored, leaving the
                // hosted pages to load normally.
                if (uri.Scheme == conf.UrlScheme && uri.LocalPath == "/spreedly_express")
                {
                    var status = query.Get("status");

                    if (status == "ok")
                    {
                        await DisplayAlert
                        (
                            Localization.CreditCardPage.CheckoutSuccessfullAlertTitle,
                            GlobalConfig.ToUpperPopUpIfConfigured(Localization.CreditCardPage.CheckoutSuccessfullAlertText),
                            "OK"
                        );

                        Intent.OnSuccess?.Invoke(null);
                        return;
                    }
                    else if (status == "closed")
                    {
                        await NavigationService.PopAsync(false);
                        return;
                    }

                    // A missing or unknown status, for example status=error, ends up here and
                    // triggers the failure alert below.
                    throw new PaymentException("Spreedly Checkout Failed.", args.Url);
                }
            }
            catch (PaymentException e)
            {
                Resolver.Resolve<ILoggingServiceProvider>().Error(e);
                
                await DisplayAlert
                (
                    Localization.PaymentPage.FailedToPurchaseAlert.Title,
                    GlobalConfig.ToUpperPopUpIfConfigured(Localization.PaymentPage.FailedToPurchaseAlert.Text),
                    Localization.PaymentPage.FailedToPurchaseAlert.ConfirmButton
                );
            }
        }
    }
}
