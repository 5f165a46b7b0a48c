/*
 * Handles promo codes with two PUT calls, redeem and apply, under
 * "/api/unified/users/promocodes/". Neither method supplies a default, so the request passed in,
 * null included, goes straight to SendAsync.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Member.Base.Api.Models;
using Redeem = Member.Base.Api.Models.Serialize.Users.Promocodes.Redeem;
using Apply = Member.Base.Api.Models.Serialize.Users.Promocodes.Apply;

namespace Member.Base.Api.Controllers.Users
{
    public class PromocodesController : App.Platform.Api.Controller
    {
		public async Task<Redeem.Response> RedeemAsync(Redeem.Request request)
		{
			string url = "/api/unified/users/promocodes/redeem.json";

			return await ServiceClient.SendAsync<Redeem.Request, Redeem.Response>(url, HttpMethod.Put, request);
		}
		public async Task<Apply.Response> ApplyAsync(Apply.Request request)
		{
			// Apply differs from redeem only in its path and in its Apply request and response
			// types.
			string url = "/api/unified/users/promocodes/apply.json";

			return await ServiceClient.SendAsync<Apply.Request, Apply.Response>(url, HttpMethod.Put, request);
		}
	}
}
