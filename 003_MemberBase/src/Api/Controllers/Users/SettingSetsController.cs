/*
 * Fetches the setting set edit data with a GET to "/api/unified/users/setting_sets/edit.json". It
 * uses the plain RequestMessage as the body and replaces a null request with a new one.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Brasalia.Core.Api;
using Member.Base.Api.Models;
using Edit = Member.Base.Api.Models.SettingSets.Edit;

namespace Member.Base.Api.Controllers.Users
{
    public class SettingSetsController : App.Platform.Api.Controller
    {
		public async Task<Edit.Response> EditAsync(RequestMessage request = null)
		{
			request = request ?? new RequestMessage();

			string url = "/api/unified/users/setting_sets/edit";
			url = url + ".json";

			return await ServiceClient.SendAsync<RequestMessage, Edit.Response>(url, HttpMethod.Get, request);
		}
	}
}
