/*
 * Sends shop orders under "/api/unified/shop/shop/". PurchaseAsync POSTs to the purchase route and
 * SubscribeAsync POSTs to the subscribe route. Each replaces a null request with an empty one of
 * the matching type.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Member.Base.Api.Models;
using Purchase = Member.Base.Api.Models.Shop.Purchase;
using Subscribe = Member.Base.Api.Models.Shop.Subscribe;

namespace Member.Base.Api.Controllers.Shop
{
    public class ShopController : App.Platform.Api.Controller
    {
		public async Task<Purchase.Response> PurchaseAsync(Purchase.Request request = null)
		{
			request = request ?? new Purchase.Request();

			string url = "/api/unified/shop/shop/purchase";
			url = url + ".json";

			return await ServiceClient.SendAsync<Purchase.Request, Purchase.Response>(url, HttpMethod.Post, request);
		}
		public async Task<Subscribe.Response> SubscribeAsync(Subscribe.Request request = null)
		{
			request = request ?? new Subscribe.Request();

			// Subscribe mirrors purchase and differs only in its path and in its Subscribe request
			// and response types.
			string url = "/api/unified/shop/shop/subscribe";
			url = url + ".json";

			return await ServiceClient.SendAsync<Subscribe.Request, Subscribe.Response>(url, HttpMethod.Post, request);
		}
	}
}
