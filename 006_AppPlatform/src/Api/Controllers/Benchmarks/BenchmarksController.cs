/*
 * API controller that posts a member's questionnaire answers to the benchmarks endpoint and
 * returns the plain response message.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Brasalia.Core.Api;

namespace App.Platform.Api.Controllers.Benchmarks
{
	public class BenchmarksController : Controller
	{
		/// <summary>
		/// Saves the member's answers to a questionnaire.
		/// </summary>
		public async Task<ResponseMessage> CreateAsync(Brasalia.Core.Api.Models.Benchmarks.Create.Request request = null)
		{
			// A missing request is replaced by an empty one, so a body is still posted.
			if (request == null) request = new Brasalia.Core.Api.Models.Benchmarks.Create.Request();
			var requestUri = "/api/unified/benchmarks.json";
			return await ServiceClient.SendAsync<Brasalia.Core.Api.Models.Benchmarks.Create.Request, ResponseMessage>(requestUri, HttpMethod.Post, request);
		}
	}
}
