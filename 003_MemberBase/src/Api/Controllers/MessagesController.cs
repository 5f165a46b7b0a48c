/*
 * Creates a communication message by posting a Communications.Create request to
 * /api/unified/messages.json and returns the typed create response. A default request is used when
 * none is given.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

using Newtonsoft.Json;

namespace Member.Base.Api.Controllers
{
    public class MessagesController : App.Platform.Api.Controller
    {
        public async Task<Models.Communications.Create.Response> CreateAsync(
            Models.Communications.Create.Request request = null)
        {
            request = request ?? new Models.Communications.Create.Request();

            var path = $"/api/unified/messages";
    
            path = path + ".json";
            return await ServiceClient.SendAsync<Models.Communications.Create.Request, Models.Communications.Create.Response>(path,
                HttpMethod.Post, request);
        }
    }
}
