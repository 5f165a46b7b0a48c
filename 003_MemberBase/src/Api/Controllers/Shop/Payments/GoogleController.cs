/*
 * Starts a checkout for this payment route by POSTing a Checkout.Request to
 * "/api/unified/shop/payments/google/checkout.json".
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Member.Base.Api.Models;
using Checkout = Member.Base.Api.Models.Google.Checkout;

namespace Member.Base.Api.Controllers.Shop.Payments
{
    public class GoogleController : App.Platform.Api.Controller
    {
		public async Task<Checkout.Response> CheckoutAsync(Checkout.Request request = null)
		{
			// A null request is swapped for an empty Checkout.Request, so the POST still carries a
			// request object.
			request = request ?? new Checkout.Request();

			string url = "/api/unified/shop/payments/google/checkout";
			url = url + ".json";

			return await ServiceClient.SendAsync<Checkout.Request, Checkout.Response>(url, HttpMethod.Post, request);
		}
	}
}
