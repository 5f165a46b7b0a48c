/*
 * Wraps four calls on client service packages: list, show one, pause installments and unpause
 * installments. Each builds its path, appends ".json", and passes a request to
 * ServiceClient.SendAsync with the matching HTTP verb. A null request is first replaced by an
 * empty one of that method's type. The two installment calls use PUT and the two reads use GET.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Brasalia.Core.Api;
using Member.Base.Api.Models;
using PauseInstallments = Member.Base.Api.Models.ClientServicePackages.PauseInstallments;
using UnpauseInstallments = Member.Base.Api.Models.ClientServicePackages.UnpauseInstallments;
using Index = Member.Base.Api.Models.ClientServicePackages.Index;
using Show = Member.Base.Api.Models.ClientServicePackages.Show;

namespace Member.Base.Api.Controllers.Services
{
    public class ClientServicePackagesController : App.Platform.Api.Controller
    {
		public async Task<PauseInstallments.Response> PauseInstallmentsAsync(Int64 id, PauseInstallments.Request request = null)
		{
			request = request ?? new PauseInstallments.Request();

			// The id is formatted into the middle of the path, so id 42 gives
			// "/api/unified/services/client_service_packages/42/pause_installments.json", sent as
			// a PUT.
			string url = "/api/unified/services/client_service_packages/" + String.Format("{0}", id) + "/pause_installments";
			url = url + ".json";

			return await ServiceClient.SendAsync<PauseInstallments.Request, PauseInstallments.Response>(url, HttpMethod.Put, request);
		}
		/// <summary>
		/// Unlike pausing, the body here is the plain RequestMessage, and the id in the path
		/// selects the package.
		/// </summary>
		public async Task<UnpauseInstallments.Response> UnpauseInstallmentsAsync(Int64 id, RequestMessage request = null)
		{
			request = request ?? new RequestMessage();

			string url = "/api/unified/services/client_service_packages/" + String.Format("{0}", id) + "/unpause_installments";
			url = url + ".json";

			return await ServiceClient.SendAsync<RequestMessage, UnpauseInstallments.Response>(url, HttpMethod.Put, request);
		}
		public async Task<Index.Response> IndexAsync(Index.Request request = null)
		{
			request = request ?? new Index.Request();

			string url = "/api/unified/services/client_service_packages";
			url = url + ".json";

			return await ServiceClient.SendAsync<Index.Request, Index.Response>(url, HttpMethod.Get, request);
		}
		/// <summary>
		/// Show adds the id to the list path, so id 7 becomes ".../client_service_packages/7.json",
		/// sent as a GET.
		/// </summary>
		public async Task<Show.Response> ShowAsync(Int64 id, RequestMessage request = null)
		{
			request = request ?? new RequestMessage();

			string url = "/api/unified/services/client_service_packages/" + String.Format("{0}", id);
			url = url + ".json";

			return await ServiceClient.SendAsync<RequestMessage, Show.Response>(url, HttpMethod.Get, request);
		}
	}
}
