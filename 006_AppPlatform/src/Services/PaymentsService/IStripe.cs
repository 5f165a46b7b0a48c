using System.Threading.Tasks;

namespace App.Platform.Services.PaymentsService
{
    /// <summary>
    /// Card payments through Stripe.
    /// </summary>
    public interface IStripe
    {
        /// <summary>
        /// Registers the card with Stripe and returns the payment method's id.
        /// </summary>
        Task<string> CreatePaymentMethodToken(string card, long expMonth, long expYear, string cvc);
    }
}
