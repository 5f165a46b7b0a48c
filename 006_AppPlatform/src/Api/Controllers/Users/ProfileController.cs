/*
 * Reads and updates the signed-in member's profile through the shared ServiceClient, both on the
 * same profile.json path: a GET for the current profile and a PUT carrying the update request.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Brasalia.Core.Api;

namespace  App.Platform.Api.Controllers.Users
{
	/// <summary>
	/// The signed-in member's profile.
	/// </summary>
	public class ProfileController : Controller
	{
		public async Task<Brasalia.Core.Api.Models.Profile.Show.Response> ShowAsync()
		{
			var requestUri = "/api/unified/users/profile.json";
			// The GET sends an empty RequestMessage and passes no cancellation source.
			return await ServiceClient.SendAsync<RequestMessage, Brasalia.Core.Api.Models.Profile.Show.Response>(requestUri, HttpMethod.Get, new RequestMessage());
		}

		public async Task<Brasalia.Core.Api.Models.Profile.Update.Response> UpdateAsync(Brasalia.Core.Api.Models.Profile.Update.Request request = null, CancellationTokenSource cts = null)
		{
			// A missing request becomes an empty one, so a PUT is still sent.
			if (request == null) request = new Brasalia.Core.Api.Models.Profile.Update.Request();
			var requestUri = "/api/unified/users/profile.json";
			return await ServiceClient.SendAsync<Brasalia.Core.Api.Models.Profile.Update.Request, Brasalia.Core.Api.Models.Profile.Update.Response>(requestUri, HttpMethod.Put, request, cts);
		}
	}
}
