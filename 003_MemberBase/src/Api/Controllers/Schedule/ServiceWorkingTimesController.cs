/*
 * Queries service working times from the unified schedule API with GET requests through the
 * inherited ServiceClient. Both methods replace a null request with an empty model, append the
 * .json suffix to the path and return the typed response. LookupAsync targets the lookup path and
 * IndexAsync the collection path.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Member.Base.Api.Models.ServiceWorkingTimes.Index;
using Member.Base.Api.Models.ServiceWorkingTimes.Lookup;

using Brasalia.Core.Api;
using App.Platform.Api;

namespace Member.Base.Api.Controllers.Schedule
{
    public class ServiceWorkingTimesController : Controller
    {
        public async Task<Models.ServiceWorkingTimes.Lookup.Response> LookupAsync(Models.ServiceWorkingTimes.Lookup.Request request = null)
        {
            request = request ?? new Models.ServiceWorkingTimes.Lookup.Request();

            var relativeUrl = ($"/api/unified/schedule/service_working_times/lookup");
            relativeUrl += ".json";
            return await ServiceClient.SendAsync<Models.ServiceWorkingTimes.Lookup.Request, Models.ServiceWorkingTimes.Lookup.Response>(relativeUrl, method: HttpMethod.Get, message: request);
        }

        /// <summary>
        /// Same flow as LookupAsync, but with the collection path and the Index models. A null
        /// request is sent as an empty Index request.
        /// </summary>
        public async Task<Models.ServiceWorkingTimes.Index.Response> IndexAsync(Models.ServiceWorkingTimes.Index.Request request = null)
        {
            request = request ?? new Models.ServiceWorkingTimes.Index.Request();

            var relativeUrl = ($"/api/unified/schedule/service_working_times");
            relativeUrl += ".json";
            return await ServiceClient.SendAsync<Models.ServiceWorkingTimes.Index.Request, Models.ServiceWorkingTimes.Index.Response>(relativeUrl, method: HttpMethod.Get, message: request);
        }
    }
}
