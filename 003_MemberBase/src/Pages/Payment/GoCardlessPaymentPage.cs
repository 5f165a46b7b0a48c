/*
 * Takes a GoCardless direct-debit checkout for an order in one of two ways. If the intent has no
 * mandate, it runs a hosted redirect flow in the inherited web view. If the intent already carries
 * a mandate, it goes straight to a subscribe call. WebViewOnNavigating watches the flow's URLs and
 * takes the mandate id out of the success redirect. BuyProduct posts the mandate and order id,
 * closes the page and reports the order through OnSuccess; failures are logged, not shown.
 */
using App.Platform;
using App.Platform.Exceptions;
using App.Platform.Ioc;
using App.Platform.Providers;
using Member.Base.Api.Controllers.Shop.Payments;
using Member.Base.Api.Models.Gocardless.Subscribe;
using Member.Base.Api.Models.Serialize.Order;
using Newtonsoft.Json.Linq;
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Forms;
using App.Platform.Services;

namespace Member.Base.Pages.Payment
{
    [Provides(typeof(GoCardlessPaymentPage))]
    public class GoCardlessPaymentPage : WebViewPaymentPage
    {
        protected override void OnPageLoading()
        {
            Title = "DIRECT DEBIT";
        }

        protected override async Task LoadPageAsync()
        {
            await base.LoadPageAsync();

            // With no stored mandate the user must set one up first, so the redirect flow is
            // loaded; otherwise no web page is shown and the purchase runs at once.
            if (string.IsNullOrEmpty(Intent.PayWithMandate))
            {
                var conf = Resolver.Resolve<IConfiguration>();
                string url = $"{conf.BaseUrl}/api/external/gocardless/init_redirect_flow";
                WebView.Source = url;
            }
            else
            {
                await BuyProduct(Intent.PayWithMandate);
            }
        }

        /// <summary>
        /// Runs for every navigation in the web view and is async void, so all exceptions are
        /// caught and logged here instead of escaping.
        /// </summary>
        protected override async void WebViewOnNavigating(object sender, WebNavigatingEventArgs args)
        {
            try
            {
                if (args.Url.EndsWith("#success", StringComparison.OrdinalIgnoreCase) && args.Url.Contains("/home/bridge?bridge_payload="))
                {
                    // The URL is unescaped before matching, so group 1 is the raw JSON:
                    // bridge_payload=%7B%22mandate_id%22%3A%22MD1%22%7D#success yields
                    // {"mandate_id":"MD1"}.
                    var pattern = new Regex("bridge_payload=(.+)#success");
                    var match = pattern.Match(Uri.UnescapeDataString(args.Url));

                    var json = JObject.Parse(match.Groups[1].Value);
                    await BuyProduct(json.GetValue("mandate_id").Value<string>());
                    
                    return;
                }

                // Any other page outside the redirect flow counts as a failed checkout.
                if (!args.Url.Contains("init_redirect_flow"))
                {
                    throw new PaymentException("GoCardless Checkout Failed.", args.Url);
                }
            }
            catch (Exception e)
            {
                Resolver.Resolve<ILoggingServiceProvider>().Error(e);
            }
        }

        private async Task BuyProduct(string mandateId)
        {
            try
            {
                GocardlessController controller = new GocardlessController();
                var response = await controller.SubscribeAsync(new Request
                {
                    Gocardless = new Request.GocardlessHash
                    {
                        MandateId = mandateId,
                        OrderId = Intent.PaymentIntent.OrderId
                    }
                });

                if (response.IsSuccessStatusCode)
                {
                    await NavigationService.PopAsync(false);
                    await DisplayAlert
                    (
                        Localization.CreditCardPage.CheckoutSuccessfullAlertTitle,
                        GlobalConfig.ToUpperPopUpIfConfigured(Localization.CreditCardPage.CheckoutSuccessfullAlertText),
                        Localization.CreditCardPage.OkAnswer
                    );

                    Intent.OnSuccess?.Invoke(response.Order);
                    return;
                }

                // Only PaymentException is caught below, so other errors from the subscribe call
                // reach the caller.
                throw new PaymentException("GoCardless Checkout Failed.", response.Errors);
            }
            catch (PaymentException e)
            {
                Resolver.Resolve<ILoggingServiceProvider>().Error(e);
            }
        }
    }
}
