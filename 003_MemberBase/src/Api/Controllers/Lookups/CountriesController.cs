using Brasalia.Core.Api;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Member.Base.Api.Controllers.Lookups
{
    public class CountriesController : App.Platform.Api.Controller
    {
        #region Methods

        /// <summary>
        /// <para>List countries.</para>
        /// 
        /// <para>Restricted access applies to this service.   Clients may be restricted and unable to access this service.</para>
        /// </summary>
        /// <param name="request">The all request <see cref="RequestMessage"/>.
        /// </param>
        /// 
        /// <returns>
        /// The list of countries for the member.
        /// </returns>
        public async Task<Models.Countries.Index.Response> IndexAsync(
            RequestMessage request = null)
        {
            // An empty request message lists all countries, as this call takes no filters.
            request = request ?? new RequestMessage();

            string path = "/api/unified/lookups/countries";

            path += ".json";

            // No cached flag is passed, so the country list is fetched fresh each call.
            return await ServiceClient.SendAsync<RequestMessage, Models.Countries.Index.Response>(path, HttpMethod.Get, request, null);
        }

        #endregion
    }
}
