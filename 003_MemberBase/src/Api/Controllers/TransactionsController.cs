/*
 * Fetches money transactions with HTTP GET from /api/unified/transactions/money.json, built from
 * the base path plus the .json suffix. A null request is replaced with a default one first, and
 * the typed money response is returned without accepting a cancellation source.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

using Newtonsoft.Json;

namespace Member.Base.Api.Controllers
{
    public class TransactionsController : App.Platform.Api.Controller
    {
        public async Task<Models.Transactions.Money.Response> MoneyAsync(
            Models.Transactions.Money.Request request = null)
        {
            if (request is null)
            {
                request = new Models.Transactions.Money.Request();
            }
            var path = $"/api/unified/transactions/money";

            path = path + ".json";
            return await ServiceClient.SendAsync<Models.Transactions.Money.Request, Models.Transactions.Money.Response>(path,
                HttpMethod.Get, request);                
        }
    }
}
