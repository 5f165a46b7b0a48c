// Stands in for nothing on the phone: the host's --base-url points the app's Configuration.json at another server,
// and Stripe.net's client at the card-payment stand-in beside that server (never at Stripe).
using App.Platform.Services;

namespace Stubs.Platform.Services
{
    /// <summary>Configuration.json as the app reads it, with BaseUrl replaced when the host was given one.</summary>
    public class HostConfiguration : Configuration
    {
        public static string BaseUrlOverride { get; set; }

        public HostConfiguration()
        {
            BaseUrl = BaseUrlOverride ?? BaseUrl;
            global::Stripe.StripeConfiguration.ApiKey = Stripe?.Key;
            global::Stripe.StripeConfiguration.StripeClient = new global::Stripe.StripeClient("sk_test_standin", apiBase: BaseUrl.TrimEnd('/') + "/stripe");
        }
    }
}
