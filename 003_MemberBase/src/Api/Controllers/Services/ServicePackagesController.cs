/*
 * Reads service packages: IndexAsync lists them and ShowAsync fetches one by id. Both send GETs
 * through ServiceClient.SendAsync. Both replace a null request with an empty one of their own
 * type.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Brasalia.Core.Api;
using Member.Base.Api.Models;
using Index = Member.Base.Api.Models.ServicePackages.Index;
using Show = Member.Base.Api.Models.ServicePackages.Show;

namespace Member.Base.Api.Controllers.Services
{
    public class ServicePackagesController : App.Platform.Api.Controller
    {
		public async Task<Index.Response> IndexAsync(Index.Request request = null)
		{
			request = request ?? new Index.Request();

			string url = "/api/unified/services/service_packages";
			url = url + ".json";

			return await ServiceClient.SendAsync<Index.Request, Index.Response>(url, HttpMethod.Get, request);
		}
		public async Task<Show.Response> ShowAsync(Int64 id, RequestMessage request = null)
		{
			request = request ?? new RequestMessage();

			// Id 15 yields "/api/unified/services/service_packages/15.json". The body is the plain
			// RequestMessage, because Show takes no typed request.
			string url = "/api/unified/services/service_packages/" + String.Format("{0}", id);
			url = url + ".json";

			return await ServiceClient.SendAsync<RequestMessage, Show.Response>(url, HttpMethod.Get, request);
		}
	}
}
