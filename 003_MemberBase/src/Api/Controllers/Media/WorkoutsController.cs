using Brasalia.Core.Api;
using System.Net.Http;
using System.Threading.Tasks;

namespace Member.Base.Api.Controllers.Media
{
    public class WorkoutsController : App.Platform.Api.Controller
    {
        #region Methods

        /// <summary>
		/// 	<para>
		/// The set of media workouts that are assigned to the target member via a workout category. 
		/// If a target member is not specified in the request then the current logged in member is targeted.
		/// </para>
		/// 
		/// <para>
		/// The media response includes defined custom screens of type: "workout" for and with the following subscription screen function: "splash", "empty" and "default". 
		/// custom_screens for each workout will be listed in the media_attributes section.
		/// </para>
		/// 
		/// <para>
		/// Include the media_custom_screen model with the include request to list the segments of the custom screens. 
		/// </para>
		/// 
		/// <para>
		/// Included with the media model, and further in the media_attributes map key, is the category map that contains detail about which category 
		/// the media item was assigned to in the media catalogue.
		/// </para>
		/// 
		/// <para>
		/// We include the full palette of categories available in the place section.
		/// </para>
		/// 
		/// <para>
		/// We place the media in a full collection of categories to enable the player to provide additional navigation, and search functionality.  
		/// Clients should use the categories as directed and XML templates available in the download pages.
		/// </para>
		/// 
		/// <para>
		/// The medias matching the environment tags provided are ordered first in the results, followed by 
		/// any medias with the matching special category tags. The medias left over within the specified 
		/// categories follow these first results. The medias are ordered by their position then alphabetically within these.
		/// </para>
		/// 
		/// <para>
		/// If a workout_category_id is provided, the response will remove the medias which are not in any category 
		/// (i.e. 4,6,8,11 have special categories) and show the medias within the specified workout_category_id. 
		/// 
		/// If there are no medias with the workout_category_id specified, the response returns the medias with no categories.
		/// </para>
		/// 
		/// <para>
		/// If a Workout has an Assessment Id defined then you can query the Member has Assessments module for the latest assessment. 
		/// The latest assessment is the Assessment.
		/// </para>
		/// 
		/// <para>
		/// A workout with a defined assessment_id should have defined custom screens for Coming Soon, Assessment Elapsed, Assessment Recommended, Assessment Recommended Elapsed and Assessment Overdue
		/// Use these custom screens to display to the member the appropriate message based on the recommend_assessment_at date. 
		/// 
		/// The Coming Soon subscription screen is optional.
		/// 
		/// The Assessment Overdue subscription screen is always displayed before the recommend_assessment_at date and time is past.
		/// The Assessment Recommended Elapsed subscription screen is displayed for 7 days before the recommend_assessment_at date and time is hit. 
		/// The Assessment Overdue subscription screen is displayed for 7 days after the recommend_assessment_at date and time has been passed.
		/// The Assessment Elapsed subscription screen is displayed when the recommend_assessment_at date and time is a greater then 21 days past. This should be hidden.
		/// 
		/// A workout with an assessment_id may have the "assessment_questionnaire_name" media attribute defined. 
		/// The Questionnaire API can use this media attribute to gather the questions for the Questionnaire that the member has 
		/// assigned to their account via a MemberHasQuestionnaire for the logged in member.
		/// </para>
		/// <para>
		/// Restricted access applies to this service.   Clients may be restricted and unable to access this service.
		/// </para>
		/// </summary>
		/// <param name="request">The actual media video request message
		/// <para>See <see cref="Models.Workouts.Index.Request"/> documentation for list of parameters (optional parameters listed)</para></param>
		/// <param name="cached">Whether to request and use a cached response from the server. Caches last for 10 mins.</param>
		///
		/// <returns>
		/// The set of media workouts that are assigned to the target member via a workout category.
		/// Optionaly includes the following objects:
		///   - assessments
		///   - media_attributes
		/// </returns>
		public async Task<Models.Workouts.Index.Response> IndexAsync(Models.Workouts.Index.Request request = null, bool cached = false)
        {
            // A null request becomes an empty one, which targets the logged in member as the
            // summary describes.
            if (request == null)
            {
                request = new Models.Workouts.Index.Request();
            }

            string path = "/api/unified/media/workouts.json";

            // The caller's cached flag is forwarded; it defaults to false, so the member's workout
            // list is fetched fresh unless asked otherwise.
            return await ServiceClient.SendAsync<Models.Workouts.Index.Request, Models.Workouts.Index.Response>(path, HttpMethod.Get, request, null, cached);
        }

		/// <summary>
		///  The workout media 
		/// </summary>
		/// <param name="id">workout media id</param>
		/// <param name="request">The actual media workout request message</param>
		///
		/// <returns>
		/// The full media video entity for given media ID.
		/// </returns>

		public async Task<Models.Workouts.Show.Response> ShowAsync(long id, RequestMessage request = null)
        {
            // Only the id in the path selects the workout, so an empty request message is
            // sufficient.
            if (request == null)
            {
                request = new RequestMessage();
            }

            // The id and the ".json" suffix are built in one interpolated string here, unlike the
            // other controllers.
            string path = $"/api/unified/media/workouts/{id}.json";

            // This single workout fetch always asks for a cached response, even though the index
            // call lets the caller choose.
            return await ServiceClient.SendAsync<RequestMessage, Models.Workouts.Show.Response>(path, HttpMethod.Get, request, null, true);
        }

        #endregion
    }
}
