/*
 * Wraps two read-only product endpoints. Each method builds a relative JSON path and passes it,
 * with the GET method and a message, to the inherited ServiceClient, which returns the typed
 * response.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Member.Base.Api.Models.Serialize.Products.Index;
using Member.Base.Api.Models.Serialize.Products.Show;
using Brasalia.Core.Api;
using App.Platform.Api;

namespace Member.Base.Api.Controllers.Products
{
    public class ProductsController : Controller
    {
        /// <summary>
        /// The request is forwarded as given. Unlike the other controllers' request-taking methods,
        /// no empty request is created when it is null.
        /// </summary>
        public async Task<Member.Base.Api.Models.Serialize.Products.Index.Response> IndexAsync(Member.Base.Api.Models.Serialize.Products.Index.Request request)
        {
            var relativeUrl = ($"/api/unified/products/topup_products.json");
            return await ServiceClient.SendAsync<Member.Base.Api.Models.Serialize.Products.Index.Request, Member.Base.Api.Models.Serialize.Products.Index.Response>(relativeUrl, method: HttpMethod.Get, message: request);
        }

        public async Task<Member.Base.Api.Models.Serialize.Products.Show.Response> ShowAsync(long id)
        {
            // The id goes into the path. A blank RequestMessage is sent because this call takes no
            // parameters besides the id.
            var relativeUrl = ($"/api/unified/products/topup_products/{id}.json");
            return await ServiceClient.SendAsync<RequestMessage, Member.Base.Api.Models.Serialize.Products.Show.Response>(relativeUrl, method: HttpMethod.Get, message: new RequestMessage());
        }
    }
}
