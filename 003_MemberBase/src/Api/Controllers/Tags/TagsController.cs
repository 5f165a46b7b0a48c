/*
 * Lists tags with a GET in two variants, which differ in the query string and in one trailing
 * argument. Neither variant defaults the request. Both forward an optional CancellationTokenSource
 * to SendAsync.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Member.Base.Api.Models;
using Index = Member.Base.Api.Models.Tags.Index;

namespace Member.Base.Api.Controllers.Tags
{
    public class TagsController : App.Platform.Api.Controller
    {
		public async Task<Index.Response> IndexAsync(Index.Request request, CancellationTokenSource cts = null)
		{
			string url = "/api/unified/tags/tags.json";

			// Unlike IndexMobileAsync, this call passes true as a fifth argument to SendAsync.
			return await ServiceClient.SendAsync<Index.Request, Index.Response>(url, HttpMethod.Get, request, cts, true);
		}
		
		public async Task<Index.Response> IndexMobileAsync(Index.Request request, CancellationTokenSource cts = null)
		{
			// The mobile variant appends "?mobile=true" after ".json" and omits the extra true
			// argument.
			string url = "/api/unified/tags/tags.json?mobile=true";
			
			return await ServiceClient.SendAsync<Index.Request, Index.Response>(url, HttpMethod.Get, request, cts);
		}
	}
}
