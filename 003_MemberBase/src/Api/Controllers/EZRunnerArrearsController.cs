/*
 * Posts an arrears request to the unified API's ez_runner_action integration endpoint and returns
 * the typed response.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

using Newtonsoft.Json;

namespace Member.Base.Api.Controllers
{
    public class EZRunnerArrearsController : App.Platform.Api.Controller
    {
        public async Task<Models.EZRunnerArrears.Response> ArrearsAsync(
            Models.EZRunnerArrears.Request request,
            CancellationTokenSource cts = null)
        {
            // A null request is replaced by a default instance, so SendAsync always gets a request
            // object. The optional cancellation source is forwarded unchanged.
            if (request is null)
            {
                request = new Models.EZRunnerArrears.Request();
            }
            var path = $"/api/unified/integrations/ez_runner_action.json";
            return await ServiceClient.SendAsync<Models.EZRunnerArrears.Request, Models.EZRunnerArrears.Response>(path,
                HttpMethod.Post, request, cts);                
        }
    }
}
