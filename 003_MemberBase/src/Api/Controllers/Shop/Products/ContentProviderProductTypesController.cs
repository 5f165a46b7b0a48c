/*
 * Lists content provider product types with a GET. The call takes no typed filter, only the base
 * RequestMessage, and returns an Index.Response.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Brasalia.Core.Api;
using Member.Base.Api.Models;
using Index = Member.Base.Api.Models.ContentProviderProductTypes.Index;

namespace Member.Base.Api.Controllers.Shop.Products
{
    public class ContentProviderProductTypesController : App.Platform.Api.Controller
    {
		public async Task<Index.Response> IndexAsync(RequestMessage request = null)
		{
			// A null request becomes a new RequestMessage. The final path ends in
			// "content_provider_product_types.json".
			if(request == null) {
				request = new RequestMessage();
			}
			string url = "/api/unified/shop/products/content_provider_product_types";
			url = url + ".json";

			return await ServiceClient.SendAsync<RequestMessage, Index.Response>(url, HttpMethod.Get, request);
		}
	}
}
