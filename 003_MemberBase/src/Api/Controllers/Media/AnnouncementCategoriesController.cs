using System.Net.Http;
using System.Threading.Tasks;

namespace Member.Base.Api.Controllers.Media
{
    public class AnnouncementCategoriesController : App.Platform.Api.Controller
    {
        #region Methods

        /// <summary>
        ///  The announcement categories
        /// </summary>
        /// <param name="request">Filter parameters. See <see cref="Models.AnnouncementCategories.Index.Request"/> for options</param>
        /// <param name="cached">Whether to request and use a cached response from the server. Caches last for 10 mins.</param>
        ///
        /// <returns>
        /// Can be used to list announcement categories
        /// </returns>
        public async Task<Models.AnnouncementCategories.Index.Response> IndexAsync(Models.AnnouncementCategories.Index.Request request, bool cached = false)
        {
            // The request is passed through unchanged, so a null request reaches the client as
            // null here, unlike the other controllers.
            string path = "/api/unified/media/announcement_categories.json";
            // The caller's cached flag is forwarded; it defaults to false, so a fresh response is
            // fetched unless asked otherwise.
            return await ServiceClient.SendAsync<Models.AnnouncementCategories.Index.Request, Models.AnnouncementCategories.Index.Response>(
                path, HttpMethod.Get, request, null, cached);
        }

        #endregion
    }
}
