using Brasalia.Core.Api;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Member.Base.Api.Controllers.Feed
{
    public class ItemsController : App.Platform.Api.Controller
    {
        #region Methods

        /// <summary>
        /// <para>The feed activity items.</para>
        /// 
        /// <para>Restricted access applies to this service.   Clients may be restricted and unable to access this service.</para>
        /// </summary>
        /// <param name="request">The all request <see cref="Models.FeedItems.Index.Request"/>.
        /// <para>See <see cref="Models.FeedItems.Index.Request"/> documentation for list of parameters (optional parameters listed)</para></param>
        ///
        /// <returns>
        /// The list of recent feed activity for all content providers managed by the current content user.
        /// </returns>
        public async Task<Models.FeedItems.Index.Response> IndexAsync(Models.FeedItems.Index.Request request = null)
        {
            // A null request becomes an empty one, so the unfiltered feed is requested.
            request = request ?? new Models.FeedItems.Index.Request();

            string path = "/api/unified/feed/items";

            path += ".json";

            // The feed is fetched without caching and without a cancellation source.
            return await ServiceClient.SendAsync<Models.FeedItems.Index.Request, Models.FeedItems.Index.Response>(path, HttpMethod.Get, request, null);
        }

        #endregion
    }
}
