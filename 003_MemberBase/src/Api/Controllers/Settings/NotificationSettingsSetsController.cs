/*
 * Reads and updates notification settings sets. PersonalAsync GETs the personal set, and
 * UpdateAsync PUTs changes to the set with a given id. Both send an empty request of their type
 * when given null.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Brasalia.Core.Api;
using Member.Base.Api.Models;
using Personal = Member.Base.Api.Models.NotificationSettingsSet.Personal;
using Update = Member.Base.Api.Models.NotificationSettingsSet.Update;

namespace Member.Base.Api.Controllers.Settings
{
    public class NotificationSettingsSetsController : App.Platform.Api.Controller
    {
		public async Task<Personal.Response> PersonalAsync(RequestMessage request = null)
		{
			request = request ?? new RequestMessage();

			// "personal" is a fixed path segment rather than an id, so this call needs no id.
			string url = "/api/unified/settings/notification_settings_sets/personal";
			url = url + ".json";

			return await ServiceClient.SendAsync<RequestMessage, Personal.Response>(url, HttpMethod.Get, request);
		}
		public async Task<Update.Response> UpdateAsync(Int64 id, Update.Request request = null)
		{
			request = request ?? new Update.Request();

			// Id 9 gives "/api/unified/settings/notification_settings_sets/9.json". It is sent as
			// a PUT carrying the Update.Request body.
			string url = "/api/unified/settings/notification_settings_sets/" + String.Format("{0}", id);
			url = url + ".json";

			return await ServiceClient.SendAsync<Update.Request, Update.Response>(url, HttpMethod.Put, request);
		}
	}
}
