/*
 * Turns raw card details into a Stripe payment method id through the Stripe.net client. The
 * constructor writes the configured key into Stripe.net's static StripeConfiguration, which the
 * PaymentMethodService created later relies on.
 */
using App.Platform.Ioc;
using System.Threading.Tasks;

namespace App.Platform.Services.PaymentsService
{

	/// <summary>
	/// Class with additional helpers to work with Stripe.net.
	/// </summary>
	public class Stripe : IStripe
	{
		public Stripe(IConfiguration configuration)
		{
			// The key is stored globally, so every Stripe.net call in the process uses the key
			// from the most recently constructed instance.
			global::Stripe.StripeConfiguration.ApiKey = configuration.Stripe.Key;
		}

		/// <summary>
		/// Create a payment method token.
		/// </summary>
		public async Task<string> CreatePaymentMethodToken(string cardNumber, long expiresMonth, long expiresYear, string cvc)
		{
			var token = string.Empty;
			// When the card number or CVC is null or empty, no request is sent and the empty
			// string is returned.
			if (!string.IsNullOrEmpty(cardNumber) && !string.IsNullOrEmpty(cvc))
			{
				var paymentMethodOptions = new global::Stripe.PaymentMethodCreateOptions
				{
					Type = "card",
					Card = new global::Stripe.PaymentMethodCardOptions
					{
						Number = cardNumber,
						ExpMonth = expiresMonth,
						ExpYear = expiresYear,
						Cvc = cvc,
					},
				};

				var paymentMethodService = new global::Stripe.PaymentMethodService();
				var paymentMethodClient = await paymentMethodService.CreateAsync(paymentMethodOptions);
				// The returned token is the id of the newly created payment method.
				token = paymentMethodClient.Id;
			}

			return token;
		}
	}
}
