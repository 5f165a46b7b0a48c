using Brasalia.Core.Api;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Member.Base.Api.Controllers.Clubs
{
    public class DoorAccessLogsController : App.Platform.Api.Controller
    {
        #region Methods

        /// <summary>
        /// <para>List user's door access logs optionally filtered by club id.</para>
        /// 
        /// <para>Restricted access applies to this service.   Clients may be restricted and unable to access this service.</para>
        /// </summary>
        /// <param name="request">The all request <see cref="Models.DoorAccessLogs.Index.Request"/>.
        /// <para>See <see cref="Models.DoorAccessLogs.Index.Request"/> documentation for list of parameters (optional parameters listed)</para></param>
        ///
        /// <returns>
        /// The list of access log event made by the user
        /// </returns>
        public async Task<Models.DoorAccessLogs.Index.Response> IndexAsync(
            Models.DoorAccessLogs.Index.Request request = null)
        {
            // A null request becomes an empty one, so logs for all clubs are listed without a club
            // id filter.
            request = request ?? new Models.DoorAccessLogs.Index.Request();

            string path = "/api/unified/clubs/door_access_logs";

            path += ".json";

            // Access logs are fetched fresh, with no cached flag and no cancellation source.
            return await ServiceClient.SendAsync<Models.DoorAccessLogs.Index.Request, Models.DoorAccessLogs.Index.Response>(path, HttpMethod.Get, request, null);
        }

        #endregion

    }
}
