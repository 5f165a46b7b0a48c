/*
 * Lists content provider categories with a GET to
 * "/api/unified/shop/products/content_provider_categories.json". A null request is replaced by an
 * empty Index.Request.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Member.Base.Api.Models;
using Index = Member.Base.Api.Models.ContentProviderCategories.Index;

namespace Member.Base.Api.Controllers.Shop.Products
{
    public class ContentProviderCategoriesController : App.Platform.Api.Controller
    {
		public async Task<Index.Response> IndexAsync(Index.Request request = null)
		{
			request = request ?? new Index.Request();

			string url = "/api/unified/shop/products/content_provider_categories";
			url = url + ".json";

			return await ServiceClient.SendAsync<Index.Request, Index.Response>(url, HttpMethod.Get, request);
		}
	}
}
