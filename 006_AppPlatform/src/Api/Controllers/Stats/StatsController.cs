/*
 * Sends usage ticks to the stats endpoint. Each static Track method builds one tick from a
 * feature, an operation name, an optional status and at most one data item. It posts the tick
 * through a new controller in an async void call, so callers never wait and a failed send only
 * reaches the debug log. The login event also goes to the analytics provider before its tick is
 * sent.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using App.Platform.Extensions;
using App.Platform.Ioc;
using App.Platform.Providers;
using Brasalia.Core.Api;
using Brasalia.Core.Api.Models.Stats.Create;
using TickHash = Brasalia.Core.Api.Models.Stats.Create.Request.TickHash;

namespace App.Platform.Api.Controllers.Stats
{
	/// <summary>
	/// Usage ticks. The Track methods send without waiting, and a failed send is only logged.
	/// </summary>
	public class StatsController : Controller
	{
		/// <summary>
		/// Posts one stats request; a null request becomes an empty one.
		/// </summary>
		public async Task<ResponseMessage> CreateAsync(Request request = null)
		{
			if (request == null) request = new Request();
			var requestUri = "/api/unified/stats.json";
			return await ServiceClient.SendAsync<Request, ResponseMessage>(requestUri, HttpMethod.Post, request);
		}

		#region Track

		public static void TrackAppOpen()
		{
			Track(TickHash.FeatureNameEnum.Application, Operation(TickHash.OperationNameEnum.Open));
		}

		/// <summary>
		/// The device details go to the analytics services with the login event.
		/// </summary>
		public static void TrackLogInEvent(string status, IDictionary<string, string> deviceInfo)
		{
			// The analytics event is sent outside the try in Track, so an exception from the
			// provider reaches the caller and the tick is not sent.
			Resolver.Resolve<IAnalyticsServiceProvider>().TrackEvent("LogIn", deviceInfo);
			// Login operations use plain strings such as log_in rather than the operation enum.
			Track(TickHash.FeatureNameEnum.Application, "log_in", status);
		}

		public static void TrackLogInEventFailed(Exception exception)
		{
			Track(TickHash.FeatureNameEnum.Application, "log_in_failed", exception?.Message);
		}

		/// <summary>
		/// A logout without an exception is the member's own.
		/// </summary>
		public static void TrackLogoutEvent(Exception exception)
		{
			Track(TickHash.FeatureNameEnum.Application, "log_out", exception?.Message);
		}

		public static void TrackPushNotificationEvent(TickHash.OperationNameEnum operation, string communicationId)
		{
			// A communication id that is null or not a whole number gives a null Id; for example
			// "42" gives 42 and "abc" gives null.
			long? id = long.TryParse(communicationId, out var value) ? value : (long?)null;
			Track(TickHash.FeatureNameEnum.Notifications, Operation(operation), null,
				new DataItem { Id = id, Type = DataItem.TypeEnum.HeritageMediaCommunication });
		}

		/// <summary>
		/// The value, such as an exercise number or the percentage seen, goes in the status.
		/// </summary>
		public static void TrackWorkoutEvent(TickHash.OperationNameEnum operation, long? workoutId, int? value = null)
		{
			// For example, a value of 75 sends the status "75", and a null value sends no status.
			Track(TickHash.FeatureNameEnum.Workouts, Operation(operation), value?.ToString(),
				new DataItem { Id = workoutId, Type = DataItem.TypeEnum.Heritage_Workouts_Workout });
		}

		public static void TrackAnnouncementView(long? announcementId)
		{
			Track(TickHash.FeatureNameEnum.Announcements, Operation(TickHash.OperationNameEnum.View), null,
				new DataItem { Id = announcementId, Type = DataItem.TypeEnum.Heritage_Media_Announcement });
		}

		public static void TrackAnnouncementPlay(long? announcementId)
		{
			Track(TickHash.FeatureNameEnum.Announcements, Operation(TickHash.OperationNameEnum.Play), null,
				new DataItem { Id = announcementId, Type = DataItem.TypeEnum.Heritage_Media_Announcement });
		}

		/// <summary>
		/// Turns the enum into its wire string through EnumExtension.ToEnumString.
		/// </summary>
		private static string Operation(TickHash.OperationNameEnum operation) => EnumExtension.ToEnumString(operation);

		/// <summary>
		/// async void: the caller returns at the first await, so the try/catch is what keeps a
		/// failed send from escaping as an unhandled exception.
		/// </summary>
		private static async void Track(TickHash.FeatureNameEnum feature, string operation, string status = null, DataItem item = null)
		{
			try
			{
				// A null item leaves DataItems null rather than an empty list.
				await new StatsController().CreateAsync(new Request
				{
					Tick = new TickHash
					{
						FeatureName = feature,
						OperationName = operation,
						Status = status,
						DataItems = item == null ? null : new List<DataItem> { item },
					}
				});
			}
			catch (Exception e)
			{
				// The failure is only logged at debug level, and the tick is not retried.
				Resolver.Resolve<ILoggingServiceProvider>().Debug(e);
			}
		}

		#endregion
	}
}
