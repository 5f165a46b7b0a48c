/*
 * Lists service categories with one GET to the unified services API. A null request becomes an
 * empty Index.Request before sending.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Member.Base.Api.Models;
using Index = Member.Base.Api.Models.ServiceCategories.Index;

namespace Member.Base.Api.Controllers.Services
{
    public class ServiceCategoriesController : App.Platform.Api.Controller
    {
		public async Task<Index.Response> IndexAsync(Index.Request request = null)
		{
			request = request ?? new Index.Request();

			string url = "/api/unified/services/service_categories";
			// With the suffix added, the path is "/api/unified/services/service_categories.json".
			url = url + ".json";

			return await ServiceClient.SendAsync<Index.Request, Index.Response>(url, HttpMethod.Get, request);
		}
	}
}
