/*
 * Lists wallets with a GET to "/api/unified/users/wallets.json". IndexAsync takes no arguments and
 * sends a fresh RequestMessage on each call.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Brasalia.Core.Api;
using Member.Base.Api.Models;
using Wallets = Member.Base.Api.Models.Serialize.Users.Wallets;

namespace Member.Base.Api.Controllers.Users
{
    public class WalletsController : App.Platform.Api.Controller
    {
		public async Task<Wallets.Response> IndexAsync()
		{
			string url = "/api/unified/users/wallets.json";

			return await ServiceClient.SendAsync<RequestMessage, Wallets.Response>(url, HttpMethod.Get, new RequestMessage());
		}
	}
}
