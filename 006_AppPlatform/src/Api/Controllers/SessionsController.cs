/*
 * Wraps the unified sessions endpoints as typed async calls for signing in, changing the password,
 * switching account, signing out and restoring a password. Each method builds a fixed JSON path
 * and passes it, with an HTTP verb and a request model, to ServiceClient, then returns the model
 * that comes back.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Brasalia.Core.Api;
using Brasalia.Core.Api.Models.Sessions.Auth;
using Brasalia.Core.Api.Models.Sessions.ChangePassword;
using Brasalia.Core.Api.Models.Sessions.SwitchAccount;
using Brasalia.Core.Api.Models.Sessions.ForgotPassword;

namespace  App.Platform.Api.Controllers
{
	public class SessionsController : Controller
	{
		public async Task<Brasalia.Core.Api.Models.Sessions.Auth.Response> AuthAsync(Brasalia.Core.Api.Models.Sessions.Auth.Request request = null)
		{
			// A null argument becomes an empty request model, so the call still sends a body of
			// default field values instead of none.
			if (request == null) request = new Brasalia.Core.Api.Models.Sessions.Auth.Request();
			var requestUri = "/api/unified/sessions/auth.json";
			return await ServiceClient.SendAsync<Brasalia.Core.Api.Models.Sessions.Auth.Request, Brasalia.Core.Api.Models.Sessions.Auth.Response>(requestUri, HttpMethod.Post, request);
		}
		
		public async Task<Brasalia.Core.Api.Models.Sessions.ChangePassword.Response> ChangePasswordAsync(Brasalia.Core.Api.Models.Sessions.ChangePassword.Request request = null)
		{
			if (request == null) request = new Brasalia.Core.Api.Models.Sessions.ChangePassword.Request();
			var requestUri = "/api/unified/sessions/change_password.json";
			return await ServiceClient.SendAsync<Brasalia.Core.Api.Models.Sessions.ChangePassword.Request, Brasalia.Core.Api.Models.Sessions.ChangePassword.Response>(requestUri, HttpMethod.Put, request);
		}

		/// <summary>
		/// Sends a SwitchAccount request but reads the reply as the same Auth response model that
		/// AuthAsync returns.
		/// </summary>
		public async Task<Brasalia.Core.Api.Models.Sessions.Auth.Response> SwitchAccountAsync(Brasalia.Core.Api.Models.Sessions.SwitchAccount.Request request = null)
		{
			if (request == null) request = new Brasalia.Core.Api.Models.Sessions.SwitchAccount.Request();
			var requestUri = "/api/unified/sessions/switch_account.json";
			return await ServiceClient.SendAsync<Brasalia.Core.Api.Models.Sessions.SwitchAccount.Request, Brasalia.Core.Api.Models.Sessions.Auth.Response>(requestUri, HttpMethod.Put, request);
		}

		/// <summary>
		/// Uses the overload that takes no request model, so the DELETE carries no body and any
		/// reply content is discarded.
		/// </summary>
		public async Task DestroyAsync()
		{
			var requestUri = "/api/unified/sessions.json";
			await ServiceClient.SendAsync(requestUri, HttpMethod.Delete);
		}

		/// <summary>
		/// Sends a PUT to the restore_password path and returns only the base ResponseMessage,
		/// because this call has no dedicated response model.
		/// </summary>
		public async Task<ResponseMessage> ForgotPasswordAsync(Brasalia.Core.Api.Models.Sessions.ForgotPassword.Request request = null)
		{
			if (request == null) request = new Brasalia.Core.Api.Models.Sessions.ForgotPassword.Request();
			var requestUri = "/api/unified/sessions/restore_password.json";
			return await ServiceClient.SendAsync<Brasalia.Core.Api.Models.Sessions.ForgotPassword.Request, ResponseMessage>(requestUri, HttpMethod.Put, request);
		}

		
	}
}
