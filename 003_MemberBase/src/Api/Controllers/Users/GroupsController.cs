/*
 * Lists user groups with a GET to "/api/unified/users/groups.json". A null request is replaced by
 * an empty Index.Request.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Member.Base.Api.Models;
using Index = Member.Base.Api.Models.Groups.Index;

namespace Member.Base.Api.Controllers.Users
{
    public class GroupsController : App.Platform.Api.Controller
    {
		public async Task<Index.Response> IndexAsync(Index.Request request = null)
		{
			request = request ?? new Index.Request();

			string url = "/api/unified/users/groups";
			url = url + ".json";

			return await ServiceClient.SendAsync<Index.Request, Index.Response>(url, HttpMethod.Get, request);
		}
	}
}
