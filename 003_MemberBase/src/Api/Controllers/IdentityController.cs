/*
 * Wraps the unified identity endpoints: UsersAsync and IdentitiesAsync read with GET, CreateAsync
 * posts a new identity, and UpdateAsync puts changes to one identity by id. Every method replaces
 * a null request with a default instance and forwards the optional cancellation source to
 * ServiceClient.SendAsync. IdentitiesAsync and CreateAsync share the path
 * /api/unified/identity.json and differ only in HTTP verb and model types.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

using Newtonsoft.Json;

namespace Member.Base.Api.Controllers
{
    public class IdentityController : App.Platform.Api.Controller
    {
        public async Task<Models.Identities.Users.Response> UsersAsync(
            Models.Identities.Users.Request request = null,
            CancellationTokenSource cts = null)
        {
            if (request is null)
            {
                request = new Models.Identities.Users.Request();
            }
            var path = $"/api/unified/identity/users.json";
            return await ServiceClient.SendAsync<Models.Identities.Users.Request, Models.Identities.Users.Response>(path,
                HttpMethod.Get, request, cts);                
        }


        /// <summary>
        /// The parameter named cancellationToken is a CancellationTokenSource, like the cts
        /// parameters in the other methods, and is forwarded the same way.
        /// </summary>
        public async Task<Models.Identities.Response> IdentitiesAsync(
            Models.Identities.Request request = null,
            CancellationTokenSource cancellationToken = null)
        {
            if (request is null)
            {
                request = new Models.Identities.Request();
            }
            var path = $"/api/unified/identity.json";
            return await ServiceClient.SendAsync<Models.Identities.Request, Models.Identities.Response>(path,
                HttpMethod.Get, request, cancellationToken);                
        }        

        public async Task<Models.Identities.Create.Response> CreateAsync(
            Models.Identities.Create.Request request = null,
            CancellationTokenSource cts = null)
        {
            if (request is null)
            {
                request = new Models.Identities.Create.Request();
            }
            var path = $"/api/unified/identity.json";
            return await ServiceClient.SendAsync<Models.Identities.Create.Request, Models.Identities.Create.Response>(path,
                HttpMethod.Post, request, cts);                
        }



        /// <summary>
        /// The id is embedded in the path, so id 7 yields /api/unified/identity/7.json. The reply
        /// is read into the Create response model rather than an Update-specific one.
        /// </summary>
        public async Task<Models.Identities.Create.Response> UpdateAsync(
            long id,
            Models.Identities.Update.Request request = null,
            CancellationTokenSource cts = null)
        {
            if (request is null)
            {
                request = new Models.Identities.Update.Request();
            }
            var path = $"/api/unified/identity/{id}.json";
            return await ServiceClient.SendAsync<Models.Identities.Update.Request, Models.Identities.Create.Response>(path,
                HttpMethod.Put, request, cts);                
        }
    }
}
