using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Member.Base.Api.Controllers.Clubs
{
    public class IdentityTypesController : App.Platform.Api.Controller
    {
        #region Methods

        /// <summary>
		/// Returns the list of identity types for the club.
		/// </summary>
		/// <param name="request">Request message to override the usual headers on the request (for example the X-Api-Key header). Typically you would leave this blank.</param>
		/// <param name="cts">Cancellation token to enable you to cancel a request if it's taking too long.</param>
		/// <returns>
		/// IdentityTypes Response
		/// Identity types are a set of brand defined codes to uniquely identify members. For most clubs this will just be a loyalty number, but in some countries such as Brazil a "CPF Num" identity type also may exist.
		/// </returns>
		public async Task<Member.Base.Api.Models.Clubs.IdentityTypes.Response> IdentityTypesAsync(
			Member.Base.Api.Models.Clubs.IdentityTypes.Request request = null,
			CancellationTokenSource cancellationToken = null)
		{
			// A null request becomes an empty one, which leaves the usual headers in place.
			if (request == null)
			{
				request = new Member.Base.Api.Models.Clubs.IdentityTypes.Request();
			}

			string path = "/api/unified/clubs/identity_types.json";

			// The caller's cancellation source is forwarded so a slow identity type lookup can be
			// abandoned; no cached flag is passed.
			return await ServiceClient.SendAsync<Member.Base.Api.Models.Clubs.IdentityTypes.Request, Member.Base.Api.Models.Clubs.IdentityTypes.Response>(path, HttpMethod.Get, request, cancellationToken);
		}

		#endregion
	}
}
