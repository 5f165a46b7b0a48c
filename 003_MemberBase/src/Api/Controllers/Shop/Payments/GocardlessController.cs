/*
 * Sets up a subscription by POSTing to "/api/unified/shop/payments/gocardless/subscribe.json" and
 * returning the typed Subscribe.Response.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Member.Base.Api.Models;
using Subscribe = Member.Base.Api.Models.Gocardless.Subscribe;

namespace Member.Base.Api.Controllers.Shop.Payments
{
    public class GocardlessController : App.Platform.Api.Controller
    {
		public async Task<Subscribe.Response> SubscribeAsync(Subscribe.Request request = null)
		{
			// A null request becomes an empty Subscribe.Request before the POST is sent.
			request = request ?? new Subscribe.Request();

			string url = "/api/unified/shop/payments/gocardless/subscribe";
			url = url + ".json";

			return await ServiceClient.SendAsync<Subscribe.Request, Subscribe.Response>(url, HttpMethod.Post, request);
		}
	}
}
