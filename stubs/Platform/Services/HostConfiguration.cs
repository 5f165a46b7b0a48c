// Stands in for nothing on the phone: the host's --base-url points the app's Configuration.json at another server,
// and Stripe.net's client at the card-payment stand-in beside that server (never at Stripe); --access-key gives it the
// club's access-control key (Configuration.json ships none).
using App.Platform.Services;

namespace Stubs.Platform.Services
{
    /// <summary>Configuration.json as the app reads it, with BaseUrl and AccessControlSecureKey replaced when the host was given them.</summary>
    public class HostConfiguration : Configuration
    {
        public static string BaseUrlOverride { get; set; }

        public static string AccessControlSecureKeyOverride { get; set; }

        public HostConfiguration()
        {
            BaseUrl = BaseUrlOverride ?? BaseUrl;
            AccessControlSecureKey = AccessControlSecureKeyOverride ?? AccessControlSecureKey;
            global::Stripe.StripeConfiguration.ApiKey = Stripe?.Key;
            global::Stripe.StripeConfiguration.StripeClient = new global::Stripe.StripeClient("sk_test_standin", apiBase: BaseUrl.TrimEnd('/') + "/stripe");
        }
    }
}
