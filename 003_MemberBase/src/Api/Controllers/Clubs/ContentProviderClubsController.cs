using System.Net.Http;
using System.Threading.Tasks;

namespace Member.Base.Api.Controllers.Clubs
{
    public class ContentProviderClubsController : App.Platform.Api.Controller
    {
        #region Methods

        /// <summary>
        /// <para>
        /// The member can lookup content providers by name or email.  This service provides the mechanism that searches ContentProviderClub and Email through the following criteria:
        /// </para>
        /// <ul>
        /// <li>ContentProviderClub Name contains q,</li>
        /// <li>ContentProviderClub Email is q,</li>
        /// <li>User email is q.</li>
        /// </ul>
        /// <para> Use the member edit service to finally save hasContentProviderClub which the content user and implicitly the content provider location group to the member's account.</para>
        /// </summary>
        /// <param name="request">The optional lookup request.
        /// <para>See <see cref="Models.ContentProviderClubs.Lookup.Request"/> documentation for list of parameters (optional parameters listed)</para></param>
        ///
        /// <returns>
        /// Returns the content provider location
        /// </returns>
        public async Task<Models.ContentProviderClubs.Lookup.Response> LookupAsync(Models.ContentProviderClubs.Lookup.Request request = null)
        {
            // With an empty request, no search term q is sent; what the server returns then
            // depends on its defaults.
            request = request ?? new Models.ContentProviderClubs.Lookup.Request();

            // The lookup path sits under the content provider clubs collection, and ".json" is
            // appended to it next.
            string path = "/api/unified/clubs/content_provider_clubs/lookup";

            path += ".json";

            // Lookup only reads matches; saving the chosen club is done through the member edit
            // service.
            return await ServiceClient.SendAsync<Models.ContentProviderClubs.Lookup.Request, Models.ContentProviderClubs.Lookup.Response>(path, HttpMethod.Get, request, null);
        }

        #endregion
    }
}
