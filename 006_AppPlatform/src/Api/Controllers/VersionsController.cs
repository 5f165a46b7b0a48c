/*
 * Asks the unified versions endpoint for a version check, sending a Check request with GET and
 * reading a Check response.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Brasalia.Core.Api.Models.Versions.Check;

namespace  App.Platform.Api.Controllers
{
	public class VersionsController : Controller
	{
		public async Task<Brasalia.Core.Api.Models.Versions.Check.Response> CheckAsync(Brasalia.Core.Api.Models.Versions.Check.Request request = null)
		{
			if (request == null) request = new Brasalia.Core.Api.Models.Versions.Check.Request();
			var requestUri = "/api/unified/versions/check.json";
			// Null fills the cancellation-source slot, and cached is set to false explicitly for
			// this call.
			return await ServiceClient.SendAsync<Brasalia.Core.Api.Models.Versions.Check.Request, Brasalia.Core.Api.Models.Versions.Check.Response>(requestUri, HttpMethod.Get, request, null, cached: false);
		}

		
	}
}
