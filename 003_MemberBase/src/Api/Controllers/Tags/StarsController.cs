/*
 * Sets or clears a star on items of several kinds. TouchAsync PUTs a Touch.Request to
 * "/api/unified/tags/stars/touch.json". Each Star helper builds a Star form from a fixed
 * StarrableType, the given id and the starred flag, then calls TouchAsync, so every star change
 * goes through that one route.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Member.Base.Api.Models;
using Touch = Member.Base.Api.Models.Stars.Touch;
using Serialize = Member.Base.Api.Models.Serialize;

namespace Member.Base.Api.Controllers.Tags
{
    public class StarsController : App.Platform.Api.Controller
    {
		/// <summary>
		/// Callers holding a ready Touch.Request can use this directly. A null request is replaced
		/// by an empty one before the PUT.
		/// </summary>
		public async Task<Touch.Response> TouchAsync(Touch.Request request = null)
		{
			request = request ?? new Touch.Request();

			string url = "/api/unified/tags/stars/touch";
			url = url + ".json";

			return await ServiceClient.SendAsync<Touch.Request, Touch.Response>(url, HttpMethod.Put, request);
		}

		/// <summary>
		/// For example, StarWorkout(12, true) sends a Star form with type Workout, id 12 and
		/// Starred true. Passing false sends the same form with Starred false.
		/// </summary>
		public async Task<Touch.Response> StarWorkout(Int64 workoutId, Boolean starred)
		{
			var request = new Touch.Request()
			{
				Star = new Serialize.Star.Form
				{
					StarrableType = Serialize.Star.Form.StarrableTypeEnum.Workout,
					StarrableId = workoutId,
					Starred = starred
				}
			};

			return await TouchAsync(request);
		}

		/// <summary>
		/// Follows the same pattern with type WorkoutCategory, sending the given id as StarrableId.
		/// </summary>
		public async Task<Touch.Response> StarWorkoutCategory(Int64 workoutCategoryId, Boolean starred)
		{
			var request = new Touch.Request()
			{
				Star = new Serialize.Star.Form
				{
					StarrableType = Serialize.Star.Form.StarrableTypeEnum.WorkoutCategory,
					StarrableId = workoutCategoryId,
					Starred = starred
				}
			};

			return await TouchAsync(request);
		}
		/// <summary>
		/// Targets an announcement, using StarrableType Announcement and the announcement id.
		/// </summary>
		public async Task<Touch.Response> StarAnnouncement(Int64 announcementId, Boolean starred)
		{
			var request = new Touch.Request()
			{
				Star = new Serialize.Star.Form
				{
					StarrableType = Serialize.Star.Form.StarrableTypeEnum.Announcement,
					StarrableId = announcementId,
					Starred = starred
				}
			};

			return await TouchAsync(request);
		}
		/// <summary>
		/// Uses the AnnouncementCategory type with the category id and is otherwise identical to
		/// the other helpers.
		/// </summary>
		public async Task<Touch.Response> StarAnnouncementCategory(Int64 announcementCategoryId, Boolean starred)
		{
			var request = new Touch.Request()
			{
				Star = new Serialize.Star.Form
				{
					StarrableType = Serialize.Star.Form.StarrableTypeEnum.AnnouncementCategory,
					StarrableId = announcementCategoryId,
					Starred = starred
				}
			};

			return await TouchAsync(request);
		}
		/// <summary>
		/// Uses the Service type, so the id given is sent as a service id.
		/// </summary>
		public async Task<Touch.Response> StarService(Int64 serviceId, Boolean starred)
		{
			var request = new Touch.Request()
			{
				Star = new Serialize.Star.Form
				{
					StarrableType = Serialize.Star.Form.StarrableTypeEnum.Service,
					StarrableId = serviceId,
					Starred = starred
				}
			};

			return await TouchAsync(request);
		}

		/// <summary>
		/// Uses the ContentProviderCategory type and sends categoryId unchanged as StarrableId.
		/// </summary>
		public async Task<Touch.Response> StarContentProviderCategory(Int64 categoryId, Boolean starred)
		{
			var request = new Touch.Request()
			{
				Star = new Serialize.Star.Form
				{
					StarrableType = Serialize.Star.Form.StarrableTypeEnum.ContentProviderCategory,
					StarrableId = categoryId,
					Starred = starred
				}
			};

			return await TouchAsync(request);
		}
		/// <summary>
		/// Uses the ContentProviderProduct type with the product id, again sent through TouchAsync.
		/// </summary>
		public async Task<Touch.Response> StarContentProviderProduct(Int64 productId, Boolean starred)
		{
			var request = new Touch.Request()
			{
				Star = new Serialize.Star.Form
				{
					StarrableType = Serialize.Star.Form.StarrableTypeEnum.ContentProviderProduct,
					StarrableId = productId,
					Starred = starred
				}
			};

			return await TouchAsync(request);
		}
	}
}
