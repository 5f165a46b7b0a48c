/*
 * Talks to the unified credit card endpoint /api/unified/users/credit_cards.json: IndexAsync posts
 * to it and UpdateAsync puts to it. Each returns its own typed response through
 * ServiceClient.SendAsync.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

using Newtonsoft.Json;

namespace Member.Base.Api.Controllers.Users
{
    public class CreditCardsController : App.Platform.Api.Controller
    {
        /// <summary>
        /// Unlike UpdateAsync, this request has no default value and is not replaced when null. The
        /// index call is sent with POST, on the same path as the update.
        /// </summary>
        public async Task<Models.CreditCards.Index.Response> IndexAsync(
            Models.CreditCards.Index.Request request)
        {
            var path = $"/api/unified/users/credit_cards.json";
            return await ServiceClient.SendAsync<Models.CreditCards.Index.Request, Models.CreditCards.Index.Response>(path,
                HttpMethod.Post, request);                
        }
        

        public async Task<Models.CreditCards.Update.Response> UpdateAsync(
            Models.CreditCards.Update.Request request = null)
        {
            request = request ?? new Models.CreditCards.Update.Request();

            var path = $"/api/unified/users/credit_cards";
    
            path = path + ".json";
            return await ServiceClient.SendAsync<Models.CreditCards.Update.Request, Models.CreditCards.Update.Response>(path,
                HttpMethod.Put, request);
        }
    }
}
