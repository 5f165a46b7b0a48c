using System.Net.Http;
using System.Threading.Tasks;

namespace Member.Base.Api.Controllers.Media
{
    public class WorkoutCategoriesController : App.Platform.Api.Controller
    {
        #region Methods

        /// <summary>
        ///  The workout categories of type: "workout" requested. 
        ///  Each category can have none or more medias, such a Class or Workouts, assigned to them.
        /// </summary>
        /// <param name="request">Filter parameters. See <see cref="Models.WorkoutCategories.Index.Request"/> for options</param>
        ///
        /// <returns>
        /// Can be used to list workout categories
        /// </returns>
        public async Task<Models.WorkoutCategories.Index.Response> IndexAsync(Models.WorkoutCategories.Index.Request request = null)
        {
            // A null filter becomes an empty request, listing all workout categories.
            if (request == null)
            {
                request = new Models.WorkoutCategories.Index.Request();
            }

            string path = "/api/unified/media/workout_categories.json";
            // This always asks for a cached response, so a newly assigned category may not show
            // until the cache expires.
            return await ServiceClient.SendAsync<Models.WorkoutCategories.Index.Request, Models.WorkoutCategories.Index.Response>(path, HttpMethod.Get, request, null, true);
        }

        #endregion

    }
}
