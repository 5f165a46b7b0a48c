/*
 * Updates two profile settings with PUT requests under "/api/unified/users/profile/".
 * SubscribeCalendarAsync targets "subscribe_calendar" and PermissionsAsync targets "permissions".
 * Each defaults a null request to an empty one of its own type.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Member.Base.Api.Models;
using SubscribeCalendar = Member.Base.Api.Models.Profile.SubscribeCalendar;
using Permissions = Member.Base.Api.Models.Profile.Permissions;

namespace Member.Base.Api.Controllers.Users
{
    public class ProfileController : App.Platform.Api.Controller
    {
		public async Task<SubscribeCalendar.Response> SubscribeCalendarAsync(SubscribeCalendar.Request request = null)
		{
			request = request ?? new SubscribeCalendar.Request();

			string url = "/api/unified/users/profile/subscribe_calendar";
			url = url + ".json";

			return await ServiceClient.SendAsync<SubscribeCalendar.Request, SubscribeCalendar.Response>(url, HttpMethod.Put, request);
		}
		public async Task<Permissions.Response> PermissionsAsync(Permissions.Request request = null)
		{
			request = request ?? new Permissions.Request();

			// Neither path carries an id, so the request body is the only input besides the route.
			string url = "/api/unified/users/profile/permissions";
			url = url + ".json";

			return await ServiceClient.SendAsync<Permissions.Request, Permissions.Response>(url, HttpMethod.Put, request);
		}
	}
}
