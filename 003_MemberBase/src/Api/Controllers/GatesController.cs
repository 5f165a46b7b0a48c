/*
 * Sends a gate unlock request by HTTP POST to /api/unified/gates/unlock.json through the inherited
 * ServiceClient and returns the typed unlock response. A default request is used when the caller
 * passes null.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

using Newtonsoft.Json;

namespace Member.Base.Api.Controllers
{
    public class GatesController : App.Platform.Api.Controller
    {
        public async Task<Models.Gates.Unlock.Response> UnlockAsync(
            Models.Gates.Unlock.Request request = null)
        {
            request = request ?? new Models.Gates.Unlock.Request();

            var path = $"/api/unified/gates/unlock";
    
            path = path + ".json";
            return await ServiceClient.SendAsync<Models.Gates.Unlock.Request, Models.Gates.Unlock.Response>(path,
                HttpMethod.Post, request);
        }
    }
}
