/*
 * Exposes two GET calls on the user confirmations endpoints through ServiceClient. One sends a
 * confirm request model and returns the base ResponseMessage, and the other lists confirmations.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Brasalia.Core.Api;
using Brasalia.Core.Api.Models.Confirmations.Confirm;
using Brasalia.Core.Api.Models.Confirmations.Index;

namespace  App.Platform.Api.Controllers.Users
{
	public class ConfirmationsController : Controller
	{
		public async Task<ResponseMessage> ConfirmAsync(Brasalia.Core.Api.Models.Confirmations.Confirm.Request request = null)
		{
			if (request == null) request = new Brasalia.Core.Api.Models.Confirmations.Confirm.Request();
			var requestUri = "/api/unified/users/confirmations/confirm.json";
			return await ServiceClient.SendAsync<Brasalia.Core.Api.Models.Confirmations.Confirm.Request, ResponseMessage>(requestUri, HttpMethod.Get, request);
		}

		public async Task<Brasalia.Core.Api.Models.Confirmations.Index.Response> IndexAsync()
		{
			var requestUri = "/api/unified/users/confirmations.json";
			// An empty RequestMessage is passed instead of calling a no-model overload, so the
			// call keeps a request type and still returns a typed Index response.
			return await ServiceClient.SendAsync<RequestMessage, Brasalia.Core.Api.Models.Confirmations.Index.Response>(requestUri, HttpMethod.Get, new RequestMessage());
		}

		
	}
}
