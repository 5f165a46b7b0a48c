/*
 * Fetches the activity category list with one GET to the unified services API. A null request is
 * replaced by an empty Index.Request before sending.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Member.Base.Api.Models;
using Index = Member.Base.Api.Models.ActivityCategories.Index;

namespace Member.Base.Api.Controllers.Services
{
    public class ActivityCategoriesController : App.Platform.Api.Controller
    {
		public async Task<Index.Response> IndexAsync(Index.Request request = null)
		{
			request = request ?? new Index.Request();

			// The ".json" suffix is added on the next line, giving the final path
			// "/api/unified/services/activity_categories.json".
			string url = "/api/unified/services/activity_categories";
			url = url + ".json";

			return await ServiceClient.SendAsync<Index.Request, Index.Response>(url, HttpMethod.Get, request);
		}
	}
}
