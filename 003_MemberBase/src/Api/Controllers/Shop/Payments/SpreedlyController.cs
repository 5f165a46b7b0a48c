/*
 * Posts a checkout request to "/api/unified/shop/payments/spreedly/checkout.json" and returns the
 * resulting Checkout.Response.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Member.Base.Api.Models;
using Checkout = Member.Base.Api.Models.Shop.Payments.Spreedly.Checkout;

namespace Member.Base.Api.Controllers.Shop.Payments
{
    public class SpreedlyController : App.Platform.Api.Controller
    {
		/// <summary>
		/// There is no default here, so the request is passed to SendAsync unchanged, null
		/// included.
		/// </summary>
		public async Task<Checkout.Response> CheckoutAsync(Checkout.Request request)
		{
			string url = "/api/unified/shop/payments/spreedly/checkout.json";

			return await ServiceClient.SendAsync<Checkout.Request, Checkout.Response>(url, HttpMethod.Post, request);
		}
	}
}
