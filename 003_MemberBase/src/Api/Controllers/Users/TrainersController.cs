/*
 * Reads trainers: IndexAsync lists them and forwards an optional CancellationTokenSource, while
 * ShowAsync fetches one trainer by id. Both send GETs and replace a null request with an empty
 * one.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Member.Base.Api.Models;
using Index = Member.Base.Api.Models.Trainers.Index;
using Show = Member.Base.Api.Models.Trainers.Show;

namespace Member.Base.Api.Controllers.Users
{
    public class TrainersController : App.Platform.Api.Controller
    {
		public async Task<Index.Response> IndexAsync(Index.Request request, CancellationTokenSource cts = null)
		{
			if(request == null) {
				request = new Index.Request();
			}
			string url = "/api/unified/users/trainers.json";

			return await ServiceClient.SendAsync<Index.Request, Index.Response>(url, HttpMethod.Get, request, cts);
		}
		public async Task<Show.Response> ShowAsync(Int64 id, Brasalia.Core.Api.RequestMessage request = null)
		{
			if(request == null) {
				request = new Brasalia.Core.Api.RequestMessage();
			}
			// The path is built in one Format call, so id 5 gives
			// "/api/unified/users/trainers/5.json".
			string url = String.Format("/api/unified/users/trainers/{0}.json", id);

			return await ServiceClient.SendAsync<Brasalia.Core.Api.RequestMessage, Show.Response>(url, HttpMethod.Get, request);
		}
	}
}
