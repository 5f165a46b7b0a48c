/*
 * Holds the Stripe key that Configuration fills from its JSON settings.
 */
namespace App.Platform.Services
{
    public class StripeSettings
    {
        public string Key { get; set; }
    }
}
