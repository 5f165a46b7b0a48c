using Brasalia.Core.Api;
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Member.Base.Api.Controllers.Media
{
    public class AnnouncementsController : App.Platform.Api.Controller
	{
        #region Methods

        /// <summary>
        ///  The set of media announcements whose channel matches either the track type or track id defined.
        ///  The response includes the announcement category medias.
        /// </summary>
        /// <param name="request">The optional announcement filter request</param>
        ///
        /// <returns>
        /// The set of media announcements matching the request.
        /// </returns>
        public async Task<Models.Announcements.Index.Response> IndexAsync(Models.Announcements.Index.Request request, CancellationTokenSource cts = null)
        {
            // A null filter becomes an empty request, which lists announcements without filtering.
            if (request == null)
            {
                request = new Models.Announcements.Index.Request();
            }

            string path = "/api/unified/media/announcements.json";

            // This always asks for a cached response, whatever the caller wants, and forwards the
            // caller's cancellation source so a slow list can be stopped.
            return await ServiceClient.SendAsync<Models.Announcements.Index.Request, Models.Announcements.Index.Response>(path, HttpMethod.Get, request, cts, true);
        }

        /// <summary>
        ///  The media announcement
        /// </summary>
        /// <param name="id">announcement media id</param>
        /// <param name="request">The actual media announcement request message</param>
        ///
        /// <returns>
        /// <see cref="Models.Announcements.Show.Response"/>
        /// </returns>

        public async Task<Models.Announcements.Show.Response> ShowAsync(
            long id,
            RequestMessage request = null)
        {
            // Only the id selects the announcement, so an empty request message is sufficient.
            request = request ?? new RequestMessage();

            string path = $"/api/unified/media/announcements/{id}";

            path += ".json";

            // Unlike the index call, this fetch is neither cached nor cancellable.
            return await ServiceClient.SendAsync<RequestMessage, Models.Announcements.Show.Response>(path, HttpMethod.Get, request, null);
        }

        #endregion
    }
}
