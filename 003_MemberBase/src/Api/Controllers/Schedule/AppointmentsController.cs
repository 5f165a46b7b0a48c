/*
 * Sends appointment scheduling calls through the inherited ServiceClient: time slot lookup by GET,
 * and appointment creation and a pre-creation check by POST. Each method replaces a null request
 * with an empty request model, builds a path, appends the .json suffix and returns the typed
 * response. CreateAsync and PrecheckAsync share the same request and response models, so one
 * filled request can be sent to both endpoints.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Member.Base.Api.Models.Appointments.TimeSlots;
using Member.Base.Api.Models.Appointments.Create;

using Brasalia.Core.Api;
using App.Platform.Api;

namespace Member.Base.Api.Controllers.Schedule
{
    public class AppointmentsController : Controller
    {
        public async Task<Member.Base.Api.Models.Appointments.TimeSlots.Response> TimeSlotsAsync(Models.Appointments.TimeSlots.Request request = null, long? appoimnentId = null)
        {
            request = request ?? new Models.Appointments.TimeSlots.Request();

            // When appoimnentId has a value, it is interpolated into the path. When it is null,
            // the fixed template path with its :appointment_id segment is used unchanged.
            var relativeUrl = appoimnentId != null ?
                ($"/api/unified/schedule/appointments/{appoimnentId}/time_slots") :
                ($"/api/unified/schedule/appointments/:appointment_id/time_slots");
            relativeUrl += ".json";
            return await ServiceClient.SendAsync<Models.Appointments.TimeSlots.Request, Member.Base.Api.Models.Appointments.TimeSlots.Response>(relativeUrl, method: HttpMethod.Get, message: request);
        }

        public async Task<Member.Base.Api.Models.Appointments.Create.Response> CreateAsync(Models.Appointments.Create.Request request = null)
        {
            request = request ?? new Models.Appointments.Create.Request();

            var relativeUrl = ($"/api/unified/schedule/appointments");
            relativeUrl += ".json";
            return await ServiceClient.SendAsync<Models.Appointments.Create.Request, Models.Appointments.Create.Response>(relativeUrl, method: HttpMethod.Post, message: request);
        }

        /// <summary>
        /// The request and response types are the same as in CreateAsync; only the path segment
        /// differs.
        /// </summary>
        public async Task<Member.Base.Api.Models.Appointments.Create.Response> PrecheckAsync(Models.Appointments.Create.Request request = null)
        {
            request = request ?? new Models.Appointments.Create.Request();

            var relativeUrl = ($"/api/unified/schedule/appointments/precheck");
            relativeUrl += ".json";
            return await ServiceClient.SendAsync<Models.Appointments.Create.Request, Models.Appointments.Create.Response>(relativeUrl, method: HttpMethod.Post, message: request);
        }
    }
}
