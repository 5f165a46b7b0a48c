/*
 * Lists service bundles by sending a GET to the fixed path "/api/unified/services/bundles.json".
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Brasalia.Core.Api;
using Member.Base.Api.Models;
using Index = Member.Base.Api.Models.Bundles.Index;

namespace Member.Base.Api.Controllers.Services
{
    public class ServiceBundlesController : App.Platform.Api.Controller
    {
		public async Task<Index.Response> IndexAsync(Index.Request request = null)
		{
			// A null request is replaced by a new, empty Index.Request, so SendAsync receives an
			// object in every case.
			if(request == null) {
				request = new Index.Request();
			}
			string url = "/api/unified/services/bundles.json";

			return await ServiceClient.SendAsync<Index.Request, Index.Response>(url, HttpMethod.Get, request);
		}
	}
}
