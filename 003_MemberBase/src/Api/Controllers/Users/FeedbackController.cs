/*
 * Submits user feedback by POSTing a Create.Request to "/api/unified/users/feedback.json" and
 * returns the typed Create.Response. A null request is sent as an empty one.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Member.Base.Api.Models;
using Create = Member.Base.Api.Models.Feedbacks.Create;

namespace Member.Base.Api.Controllers.Users
{
    public class FeedbackController : App.Platform.Api.Controller
    {
		public async Task<Create.Response> CreateAsync(Create.Request request = null)
		{
			request = request ?? new Create.Request();

			string url = "/api/unified/users/feedback";
			url = url + ".json";

			return await ServiceClient.SendAsync<Create.Request, Create.Response>(url, HttpMethod.Post, request);
		}
	}
}
