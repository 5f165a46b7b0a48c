/*
 * Posts a wallet checkout request to the unified shop payments API and returns the
 * Checkout.Response produced by SendAsync.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Member.Base.Api.Models;
using Checkout = Member.Base.Api.Models.Shop.Payments.Wallet.Checkout;

namespace Member.Base.Api.Controllers.Shop.Payments
{
    public class WalletController : App.Platform.Api.Controller
    {
		/// <summary>
		/// No default is supplied, so whatever the caller passes, null included, goes to SendAsync
		/// as is.
		/// </summary>
		public async Task<Checkout.Response> CheckoutAsync(Checkout.Request request)
		{
			string url = "/api/unified/shop/payments/wallet/checkout.json";

			return await ServiceClient.SendAsync<Checkout.Request, Checkout.Response>(url, HttpMethod.Post, request);
		}
	}
}
