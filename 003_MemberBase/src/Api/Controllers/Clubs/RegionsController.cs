/*
 * Sends a GET to the club regions endpoint through the shared service client and returns the
 * parsed response. The controller only builds the request path and passes the request through.
 */
using Brasalia.Core.Api;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Member.Base.Api.Controllers.Clubs
{
    public class RegionsController : App.Platform.Api.Controller
    {
        #region Methods

        /// <summary>
        /// <para>Return the regions with a club joined to it.</para>
        /// </summary>
        /// <returns>
        /// The regions.
        /// </returns>
        public async Task<Member.Base.Api.Models.Regions.Index.Response> IndexAsync(
            Member.Base.Api.Models.Regions.Index.Request request = null)
        {

            // A null argument becomes an empty request, so SendAsync always receives an object.
            request = request ?? new Member.Base.Api.Models.Regions.Index.Request();

            string path = "/api/unified/clubs/regions";

            path += ".json";

            return await ServiceClient.SendAsync<Models.Regions.Index.Request, Models.Regions.Index.Response>(path, HttpMethod.Get, request, null);
        }

        #endregion
    }
}
