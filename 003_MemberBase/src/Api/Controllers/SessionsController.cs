/*
 * Signs a user up by posting a sign-up request to /api/unified/sessions/sign_up.json through the
 * inherited ServiceClient, after replacing a null request with a default one. No cancellation
 * source is accepted here.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

using Newtonsoft.Json;

namespace Member.Base.Api.Controllers
{
    public class SessionsController : App.Platform.Api.Controller
    {
        public async Task<Models.Sessions.SignUp.Response> SignUpAsync(
            Models.Sessions.SignUp.Request request = null)
        {
            if (request is null)
            {
                request = new Models.Sessions.SignUp.Request();
            }
            var path = $"/api/unified/sessions/sign_up.json";
            return await ServiceClient.SendAsync<Models.Sessions.SignUp.Request, Models.Sessions.SignUp.Response>(path,
                HttpMethod.Post, request);                
        }
    }
}
