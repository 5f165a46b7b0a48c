/*
 * Reads client lists under the users scope with HTTP GET. LinkedAsync gets linked clients from
 * /api/unified/users/clients/linked.json, and IndexAsync gets the client index from
 * /api/unified/users/clients.json.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

using Newtonsoft.Json;

namespace Member.Base.Api.Controllers.Users
{
    public class ClientsController : App.Platform.Api.Controller
    {
        public async Task<Models.Clients.Linked.Response> LinkedAsync(
            Models.Clients.Linked.Request request = null)
        {
            // A null request becomes a default Linked request, whose IncludeSelf is false and
            // whose Limit is null.
            request = request ?? new Models.Clients.Linked.Request();

            var path = $"/api/unified/users/clients/linked";
    
            path = path + ".json";
            return await ServiceClient.SendAsync<Models.Clients.Linked.Request, Models.Clients.Linked.Response>(path,
                HttpMethod.Get, request);
        }


        public async Task<Models.Clients.Index.Response> IndexAsync(
            Models.Clients.Index.Request request = null)
        {
            request = request ?? new Models.Clients.Index.Request();

            var path = $"/api/unified/users/clients";
    
            path = path + ".json";
            return await ServiceClient.SendAsync<Models.Clients.Index.Request, Models.Clients.Index.Response>(path,
                HttpMethod.Get, request);
        }
    }
}
