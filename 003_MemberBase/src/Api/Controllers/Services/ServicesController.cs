/*
 * Reads services through GETs to the unified services API: a list, a single service by id, and a
 * colors list. Only ShowAsync accepts a CancellationTokenSource, which it forwards to SendAsync.
 * The other two calls are sent without one.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Brasalia.Core.Api;
using Member.Base.Api.Models;
using Index = Member.Base.Api.Models.Services.Index;
using Show = Member.Base.Api.Models.Services.Show;
using Colors = Member.Base.Api.Models.Services.Colors;

namespace Member.Base.Api.Controllers.Services
{
    public class ServicesController : App.Platform.Api.Controller
    {
		public async Task<Index.Response> IndexAsync(Index.Request request = null)
		{
			request = request ?? new Index.Request();

			string url = "/api/unified/services/services";
			url = url + ".json";

			return await ServiceClient.SendAsync<Index.Request, Index.Response>(url, HttpMethod.Get, request);
		}
		public async Task<Show.Response> ShowAsync(Int64 id, RequestMessage request = null, CancellationTokenSource cts = null)
		{
			request = request ?? new RequestMessage();

			// With id 3, the path becomes "/api/unified/services/services/3.json".
			string url = "/api/unified/services/services/" + String.Format("{0}", id);
			url = url + ".json";

			// cts defaults to null and is passed on unchanged as the fourth argument to SendAsync.
			return await ServiceClient.SendAsync<RequestMessage, Show.Response>(url, HttpMethod.Get, request, cts);
		}
		public async Task<Colors.Response> ColorsAsync(Index.Request request = null)
		{
			request = new Index.Request();

			// Colors uses Index.Request as its request type, but it returns a Colors.Response.
			string url = "/api/unified/services/services/colors.json";

			return await ServiceClient.SendAsync<Index.Request, Colors.Response>(url, HttpMethod.Get, request);
		}
	}
}
