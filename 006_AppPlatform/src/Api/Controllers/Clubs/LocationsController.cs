using System.Net.Http;
using System.Threading.Tasks;

namespace  App.Platform.Api.Controllers.Clubs
{
	public class LocationsController : Controller
	{
		/// <summary>
		/// The club's locations; as a GET, the filters travel in the json query parameter.
		/// </summary>
		public async Task<Brasalia.Core.Api.Models.Locations.Index.Response> IndexAsync(Brasalia.Core.Api.Models.Locations.Index.Request request = null)
		{
			if (request == null) request = new Brasalia.Core.Api.Models.Locations.Index.Request();
			var requestUri = "/api/unified/clubs/locations.json";
			return await ServiceClient.SendAsync<Brasalia.Core.Api.Models.Locations.Index.Request, Brasalia.Core.Api.Models.Locations.Index.Response>(requestUri, HttpMethod.Get, request);
		}
	}
}
