/*
 * Offers two POST calls under the same payments path, checkout and confirm, each with its own
 * request and response types. Each method replaces a null request with an empty one of its type.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Member.Base.Api.Models;
using Checkout = Member.Base.Api.Models.Shop.Payments.Stripe.Checkout;
using Confirm = Member.Base.Api.Models.Shop.Payments.Stripe.Confirm;

namespace Member.Base.Api.Controllers.Shop.Payments
{
    public class StripeController : App.Platform.Api.Controller
    {
		public async Task<Checkout.Response> CheckoutAsync(Checkout.Request request = null)
		{
			// Null is replaced with an empty Checkout.Request, so the POST has a request object in
			// every case.
			if(request == null) {
				request = new Checkout.Request();
			}
			string url = "/api/unified/shop/payments/stripe/checkout";
			url = url + ".json";

			return await ServiceClient.SendAsync<Checkout.Request, Checkout.Response>(url, HttpMethod.Post, request);
		}
		public async Task<Confirm.Response> ConfirmAsync(Confirm.Request request = null)
		{
			request = request ?? new Confirm.Request();

			// Confirm has its own types, and its path is
			// "/api/unified/shop/payments/stripe/confirm.json".
			string url = "/api/unified/shop/payments/stripe/confirm";
			url = url + ".json";

			return await ServiceClient.SendAsync<Confirm.Request, Confirm.Response>(url, HttpMethod.Post, request);
		}
	}
}
