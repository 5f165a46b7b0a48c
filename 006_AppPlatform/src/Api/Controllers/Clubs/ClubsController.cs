/*
 * API controller that fetches the club settings with a GET to the clubs settings endpoint.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Brasalia.Core.Api;

namespace  App.Platform.Api.Controllers.Clubs
{
	public class ClubsController : Controller
	{
		/// <summary>
		/// The club's settings for the signed-in member.
		/// </summary>
		public async Task<Brasalia.Core.Api.Models.Clubs.Settings.Response> SettingsAsync()
		{
			var requestUri = "/api/unified/clubs/settings.json";
			// The endpoint takes no parameters, so an empty RequestMessage is passed.
			return await ServiceClient.SendAsync<RequestMessage, Brasalia.Core.Api.Models.Clubs.Settings.Response>(requestUri, HttpMethod.Get, new RequestMessage());
		}
	}
}
