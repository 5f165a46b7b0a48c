using Brasalia.Core.Api;
using Brasalia.Core.Api.Models.Diaries.Index;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Member.Base.Api.Controllers.Media
{
	public class DiariesController : App.Platform.Api.Controller
    {
        #region Methods

        /// <summary>
        /// Diaries are used by members and staff to record miscellaneous notes about a member's progress.
        /// </summary>
        /// <param name="request">The actual media video request message</param>
        /// <returns>
        /// Returns a collection of diary object
        /// </returns>
        public async Task<Response> IndexAsync(Request request)
        {
            // A null filter becomes an empty request so the list call always has a query object.
            if (request == null)
            {
                request = new Request();
            }

            string path = "/api/unified/media/diaries.json";

            return await ServiceClient.SendAsync<Request, Response>(path, HttpMethod.Get, request, null);
        }

        /// <summary>
        /// Create member diary
        /// </summary>
        /// <param name="request">The actual diary details</param>
        /// <returns>
        /// DiaryResponse
        /// </returns>
        public async Task<Brasalia.Core.Api.Models.Diaries.Show.Response> CreateIndexAsync(Brasalia.Core.Api.Models.Diaries.Show.Request request)
        {
            // A null request becomes an empty diary, which is still posted; the server decides
            // whether an empty entry is accepted.
            if (request == null)
            {
                request = new Brasalia.Core.Api.Models.Diaries.Show.Request();
            }

            string path = "/api/unified/media/diaries.json";

            // POST to the collection path creates a new diary entry, while GET on the same path
            // lists them.
            return await ServiceClient.SendAsync<Brasalia.Core.Api.Models.Diaries.Show.Request, Brasalia.Core.Api.Models.Diaries.Show.Response>(path, HttpMethod.Post, request);
        }

        /// <summary>
        /// Delete Diary for given id
        /// </summary>
        /// <param name="id">diary entry ID</param>
        /// <returns>
        /// Response
        /// </returns>
        public async Task<ResponseMessage> DeleteIndexAsync(long id)
        {
            // The id is formatted into the path, so deleting needs no request body.
            string path = string.Format("/api/unified/media/diaries/{0}.json", id);
            // Only the generic response message is expected back from a delete.
            return await ServiceClient.SendAsync<ResponseMessage>(path, HttpMethod.Delete);
        }

        #endregion
    }
}
