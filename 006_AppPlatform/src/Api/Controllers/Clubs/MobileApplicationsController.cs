using System.Net.Http;
using System.Threading.Tasks;
using Brasalia.Core.Api;

namespace  App.Platform.Api.Controllers.Clubs
{
	public class MobileApplicationsController : Controller
	{
		/// <summary>
		/// The club's settings for the mobile app's home page and menu.
		/// </summary>
		public async Task<Brasalia.Core.Api.Models.MobileApplications.Settings.Response> SettingsAsync()
		{
			var requestUri = "/api/unified/clubs/mobile_applications/settings.json";
			return await ServiceClient.SendAsync<RequestMessage, Brasalia.Core.Api.Models.MobileApplications.Settings.Response>(requestUri, HttpMethod.Get, new RequestMessage());
		}
	}
}
