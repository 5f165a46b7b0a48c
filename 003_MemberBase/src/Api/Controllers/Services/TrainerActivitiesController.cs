/*
 * Fetches trainer activities with a GET through the inherited ServiceClient, replacing a null
 * request with an empty one.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Member.Base.Api.Models.TrainerActivities.Index;

using Brasalia.Core.Api;
using App.Platform.Api;

namespace Member.Base.Api.Controllers.Services
{
    public class TrainerActivitiesController : Controller
    {
        public async Task<Response> IndexAsync(Request request, bool includeNonBookable = true)
        {
            if (request == null) request = new Request();
            // With includeNonBookable true, the default, the path gets ?include_non_bookable=true.
            // With false the plain path is sent and no such parameter appears.
            var relativeUrl = "/api/unified/services/trainer_activities.json" + (includeNonBookable? "?include_non_bookable=true" : string.Empty );
            return await ServiceClient.SendAsync<Request, Response>(relativeUrl, method: HttpMethod.Get, message: request);
        }
    }
}
