using Brasalia.Core.Api;
using App.Platform.Api;
using Brasalia.Core.Api.Models.Serialize;
using Member.Base.Api.Models.NormSets.Index;
using Member.Base.Api.Models.NormSets.Show;
using System.Net.Http;
using System.Threading.Tasks;

namespace Member.Base.Api.Controllers.Norms
{
    public class SetsController : App.Platform.Api.Controller
    {
        #region Methods

        /// <summary>
        /// <para>
        /// The set of workout media matching the service and other parameters. 
        /// Service workout media has "special categories" rules that if a service doesn't have any available service workout media 
        /// It will return club and service category workout media instead.
        /// </para>
        /// 
        /// <para>
        /// The media response includes 
        /// defined custom screens of type: "workout" and "workout_group" 
        /// for and with the following subscription screen function: "splash", "empty", "default", "before_start", "shop" and "footer". 
        /// custom_screens for each workout will be listed in the 'media_attributes' section.
        /// </para>
        /// <para>
        /// Include the media_custom_screen model with the include request to list the segments of the custom screens. 
        /// </para>
        /// 
        /// <para>
        /// Further the workout media object contains detail indicating if the current location, day and time are suitable 
        /// for the media to play, and if not, when the time window opens to play the media. 
        /// </para>
        /// 
        /// <para>
        /// Cardio Workout has Workout Class
        /// <hr/>
        /// Abs Workout has one Workout Class
        /// <hr/>
        /// Deep Water Workout has many Workout Classes
        /// </para>
        /// 
        /// <para>
        /// ** Note: ** It is important to note that a faster request may be obtained specifying "cached: true" attribute.
        /// </para>
        /// <para>Restricted access applies to this service.   Clients may be restricted and unable to access this service.</para>
        /// </summary>
        /// <param name="request">optional <see cref="Member.Base.Api.Models.NormSets.Index.Request"/> to filter and include extra information</param>
        ///
        /// <returns>
        /// <see cref="Member.Base.Api.Models.NormSets.Index.Response"/> containing a list of workout media
        /// </returns>
        public async Task<Member.Base.Api.Models.NormSets.Index.Response> IndexAsync(Member.Base.Api.Models.NormSets.Index.Request request = null)
        {
            // Substituting an empty request keeps the query builder from receiving null and asks
            // for the unfiltered set.
            request = request ?? new Member.Base.Api.Models.NormSets.Index.Request();

            string path = "/api/unified/norms/sets";

            path += ".json";

            // The cached flag is not passed here, so this list is fetched without asking for a
            // cached response.
            return await ServiceClient.SendAsync<Member.Base.Api.Models.NormSets.Index.Request, Member.Base.Api.Models.NormSets.Index.Response>(path, HttpMethod.Get, request, null);
        }

        /// <summary>
        ///  The workout media 
        /// </summary>
        /// <param name="id">workout media id</param>
        /// <param name="request">The actual media announcement </param>
        ///
        /// <returns>
        /// The full media workout entity for given media ID.
        /// </returns>

        public async Task<Models.NormSets.Show.Response> ShowAsync(long id, RequestMessage request = null)
        {
            // A bare RequestMessage is enough for a single item, since only the id in the path
            // selects it.
            request = request ?? new RequestMessage();

            // The id goes straight into the path; the ".json" suffix is appended next so the
            // server returns JSON.
            string path = $"/api/unified/norms/sets/{id}";

            path += ".json";

            // As with the index call, no cancellation source and no cached flag are passed.
            return await ServiceClient.SendAsync<RequestMessage, Models.NormSets.Show.Response>(path, HttpMethod.Get, request, null);
        }

        #endregion


    }
}
