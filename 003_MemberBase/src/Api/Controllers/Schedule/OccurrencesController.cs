/*
 * Wraps the occurrence endpoints of the unified schedule API and turns an action value into the
 * matching call. The low-level methods each build an id-based JSON path, replace a null request
 * with an empty model and send it through the inherited ServiceClient. Leave, cancel, late cancel
 * and decline use DELETE; join and wait use PUT; precheck and rate use POST; the list, detail and
 * room map use GET. The core PerformActionAsync switches on the action, fills a request with the
 * client id and, where needed, the lock version and spot, then packs the outcome into an
 * ActionResponse. Two overloads feed it from an Index or Form occurrence and, on success, copy the
 * returned state back onto that same object, so the caller sees the update in place.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;
using Member.Base.Api.Models.Occurrences.Join;
using Member.Base.Api.Models.Occurrences.Wait;
using Member.Base.Api.Models.Occurrences.Leave;
using Member.Base.Api.Models.Occurrences.Cancel;
using Member.Base.Api.Models.Occurrences.LateCancel;
using Member.Base.Api.Models.Occurrences.Decline;
using Member.Base.Api.Models.Occurrences.Show;
using Member.Base.Api.Models.Occurrences.Index;
using Member.Base.Api.Models.Occurrences.RoomMap;
using Member.Base.Api.Models.Serialize.Occurrence;
using Member.Base.Api.Models.Occurrences.Rate;
using ClientModel = Brasalia.Core.Api.Models.Serialize.Client.Index;
using Client = Brasalia.Core.Api.Models.Serialize.Client;

using Brasalia.Core.Api;
using App.Platform.Api;

namespace Member.Base.Api.Controllers.Schedule
{
    public class OccurrencesController : Controller
    {
        /// <summary>
        /// A null request becomes an empty one. The optional token source is handed to SendAsync,
        /// as in ShowAsync, so a caller can cancel a pending fetch.
        /// </summary>
        public async Task<Member.Base.Api.Models.Occurrences.Index.Response> IndexAsync(Member.Base.Api.Models.Occurrences.Index.Request request = null, CancellationTokenSource cts = null)
        {
            if (request == null) request = new Models.Occurrences.Index.Request();

            var relativeUrl = ($"/api/unified/schedule/occurrences.json");
            return await ServiceClient.SendAsync<Models.Occurrences.Index.Request, Models.Occurrences.Index.Response>(relativeUrl, method: HttpMethod.Get, message: request, cts: cts);
        }

        /// <summary>
        /// Cancel, decline, late cancel and leave share one shape: occurrence id in the path,
        /// optional ClientId in the request, HTTP DELETE. PerformActionAsync reads the Occurrence
        /// property of each response.
        /// </summary>
        public async Task<Member.Base.Api.Models.Occurrences.Cancel.Response> CancelAsync(long id, Member.Base.Api.Models.Occurrences.Cancel.Request request = null)
        {
            if (request == null) request = new Models.Occurrences.Cancel.Request();

            var relativeUrl = ($"/api/unified/schedule/occurrences/{id}/cancel.json");
            return await ServiceClient.SendAsync<Models.Occurrences.Cancel.Request, Member.Base.Api.Models.Occurrences.Cancel.Response>(relativeUrl, method: HttpMethod.Delete, message: request);
        }


        public async Task<Member.Base.Api.Models.Occurrences.Decline.Response> DeclineAsync(long id, Member.Base.Api.Models.Occurrences.Decline.Request request = null)
        {
            if (request == null) request = new Models.Occurrences.Decline.Request();

            var relativeUrl = ($"/api/unified/schedule/occurrences/{id}/decline.json");
            return await ServiceClient.SendAsync<Models.Occurrences.Decline.Request, Member.Base.Api.Models.Occurrences.Decline.Response>(relativeUrl, method: HttpMethod.Delete, message: request);
        }

        public async Task<Member.Base.Api.Models.Occurrences.LateCancel.Response> LateCancelAsync(long id, Member.Base.Api.Models.Occurrences.LateCancel.Request request = null)
        {
            if (request == null) request = new Member.Base.Api.Models.Occurrences.LateCancel.Request();

            var relativeUrl = ($"/api/unified/schedule/occurrences/{id}/late_cancel.json");
            return await ServiceClient.SendAsync<Member.Base.Api.Models.Occurrences.LateCancel.Request, Member.Base.Api.Models.Occurrences.LateCancel.Response>(relativeUrl, method: HttpMethod.Delete, message: request);
        }

        public async Task<Member.Base.Api.Models.Occurrences.Leave.Response> LeaveAsync(long id, Member.Base.Api.Models.Occurrences.Leave.Request request = null)
        {
            if (request == null) request = new Member.Base.Api.Models.Occurrences.Leave.Request();

            var relativeUrl = ($"/api/unified/schedule/occurrences/{id}/leave.json");
            return await ServiceClient.SendAsync<Member.Base.Api.Models.Occurrences.Leave.Request, Member.Base.Api.Models.Occurrences.Leave.Response>(relativeUrl, method: HttpMethod.Delete, message: request);
        }

        /// <summary>
        /// The id forms the path, and any request fields travel with the GET; the token source is
        /// forwarded just as in IndexAsync.
        /// </summary>
        public async Task<Member.Base.Api.Models.Occurrences.Show.Response> ShowAsync(long id, Member.Base.Api.Models.Occurrences.Show.Request request = null, CancellationTokenSource cts = null)
        {
            if (request == null) request = new Models.Occurrences.Show.Request();
            
            var relativeUrl = ($"/api/unified/schedule/occurrences/{id}.json");
            return await ServiceClient.SendAsync<Models.Occurrences.Show.Request, Member.Base.Api.Models.Occurrences.Show.Response>(relativeUrl, method: HttpMethod.Get, message: request, cts: cts);
        }
        
        /// <summary>
        /// No parameters besides the id, so an empty RequestMessage is sent.
        /// </summary>
        public async Task<Member.Base.Api.Models.Occurrences.RoomMap.Response> RoomMapAsync(long id)
        {
            var relativeUrl = ($"/api/unified/schedule/occurrences/{id}/room_map.json");
            return await ServiceClient.SendAsync<RequestMessage, Member.Base.Api.Models.Occurrences.RoomMap.Response>(relativeUrl, method: HttpMethod.Get, message: new RequestMessage());
        }

        /*******************************************************************************/

        public async Task<Member.Base.Api.Models.Occurrences.Join.Response> JoinAsync(long id, Member.Base.Api.Models.Occurrences.Join.Request request = null)
        {
            // Join and wait go out as PUT. Of the two, only the join request model is also filled
            // by PerformActionAsync with a lock version and a room map spot.
            if (request == null) request = new Models.Occurrences.Join.Request();
            
            var relativeUrl = ($"/api/unified/schedule/occurrences/{id}/join.json");
            return await ServiceClient.SendAsync<Member.Base.Api.Models.Occurrences.Join.Request, Member.Base.Api.Models.Occurrences.Join.Response>(relativeUrl, method: HttpMethod.Put, message: request);
        }
        
        public async Task<Member.Base.Api.Models.Occurrences.Wait.Response> WaitAsync(long id, Member.Base.Api.Models.Occurrences.Wait.Request request = null)
        {
            if (request == null) request = new Models.Occurrences.Wait.Request();
            
            var relativeUrl = ($"/api/unified/schedule/occurrences/{id}/wait.json");
            return await ServiceClient.SendAsync<Member.Base.Api.Models.Occurrences.Wait.Request, Member.Base.Api.Models.Occurrences.Wait.Response>(relativeUrl, method: HttpMethod.Put, message: request);
        }
        
        /// <summary>
        /// Reuses the join request and response models but POSTs to the precheck path.
        /// PerformActionAsync can therefore read its result and credit errors exactly as it does
        /// for a join.
        /// </summary>
        public async Task<Member.Base.Api.Models.Occurrences.Join.Response> PreCheckAsync(long id, Member.Base.Api.Models.Occurrences.Join.Request request = null)
        {
            if (request == null) request = new Models.Occurrences.Join.Request();

            var relativeUrl = ($"/api/unified/schedule/occurrences/{id}/precheck.json");
            return await ServiceClient.SendAsync<Member.Base.Api.Models.Occurrences.Join.Request, Member.Base.Api.Models.Occurrences.Join.Response>(relativeUrl, method: HttpMethod.Post, message: request);
        }

        /*******************************************************************************/

        public async Task<Brasalia.Core.Api.ResponseMessage> RateAsync(Models.Occurrences.Rate.Request request)
        {
            // A null request is replaced by a fresh one before its OccurrenceId is read into the
            // path. The reply is the plain ResponseMessage type, not an occurrence model.
            if (request == null) request = new Models.Occurrences.Rate.Request();

            var relativeUrl = ($"/api/unified/schedule/occurrences/{request.OccurrenceId}/rate.json");
            return await ServiceClient.SendAsync<Models.Occurrences.Rate.Request, ResponseMessage>(relativeUrl, HttpMethod.Post, message: request);
        }


        /// <summary>
        /// Adapts an Index occurrence to the core overload. No room map spot is passed, so spotId
        /// stays null, and onBehalfOf may be omitted.
        /// </summary>
        public async Task<ActionResponse> PerformActionAsync(Api.Models.Serialize.Occurrence.Index occurrence, Api.Models.Serialize.Occurrence.Action action, ClientModel onBehalfOf = null)
        {
            var response = await PerformActionAsync(occurrence.Id, occurrence.LockVersion, action, onBehalfOf);
            // Only on success are the joined, requested, waiting, waiting-list position, attended
            // count and action fields copied from the returned Form onto the caller's object. On
            // failure the object keeps its old values, and the caller reads Success and
            // IsNotEnoughCreditsError instead.
            if (response.Success)
            {
                occurrence.IsJoined = response.Result.IsJoined;
                occurrence.IsRequested = response.Result.IsRequested;
                occurrence.IsWaiting = response.Result.IsWaiting;
                occurrence.PositionOnWaitingList = response.Result.PositionOnWaitingList;
                occurrence.AttendedClientsCount = response.Result.AttendedClientsCount;
                occurrence.Actions = response.Result.Actions;
            }
            return response;
        }

        /// <summary>
        /// Same as the Index overload, but forwards the form's RoomMapSpotId, so a join or precheck
        /// can ask for a chosen spot. Here onBehalfOf has no default and must be given, though it
        /// may be null.
        /// </summary>
        public async Task<ActionResponse> PerformActionAsync(Api.Models.Serialize.Occurrence.Form occurrence, Api.Models.Serialize.Occurrence.Action action, ClientModel onBehalfOf)
        {
            var response = await PerformActionAsync(occurrence.Id, occurrence.LockVersion, action, onBehalfOf, occurrence.RoomMapSpotId);
            if (response.Success)
            {
                occurrence.IsJoined = response.Result.IsJoined;
                occurrence.IsRequested = response.Result.IsRequested;
                occurrence.IsWaiting = response.Result.IsWaiting;
                occurrence.PositionOnWaitingList = response.Result.PositionOnWaitingList;
                occurrence.AttendedClientsCount = response.Result.AttendedClientsCount;
                occurrence.Actions = response.Result.Actions;
            }
            return response;
        }

        /*******************************************************************************/

        public async Task<ActionResponse> PerformActionAsync(
            long occurrenceId,
            long? occurrenceLockVersion,
            Api.Models.Serialize.Occurrence.Action action,
            ClientModel onBehalfOf,
            long? spotId = null)
        {
            // Starts with Success false, no Result and no credit error. An action with no case
            // below returns it like that, and no request is sent.
            var result = new ActionResponse();

            switch (action)
            {
                // The client id comes from onBehalfOf when one is given. A null onBehalfOf leaves
                // ClientId null in every request built in this switch.
                case Api.Models.Serialize.Occurrence.Action.Join:
                    var join = await JoinAsync(occurrenceId,
                        new Models.Occurrences.Join.Request
                        {
                            ClientId = onBehalfOf?.Id,
                            LockVersion = occurrenceLockVersion,
                            RoomMapSpotId = spotId
                        });

                    // Success mirrors the response's IsSuccessStatusCode, and Result takes its
                    // Occurrence whichever way the call went.
                    result.Success = join.IsSuccessStatusCode;
                    result.Result = join.Occurrence;
                    // The credit flag is checked only when the returned occurrence has a non-empty
                    // Errors list. For example, two errors where one has type INSUFFICIENTCREDIT
                    // set it true, letting callers tell a credit shortfall apart from other
                    // failures.
                    if (result.Result?.Errors?.Any() == true)
                        result.IsNotEnoughCreditsError = join.Occurrence.Errors.Any(x => x.Type == Brasalia.Core.Api.Models.Serialize.Error.Index.TypeEnum.INSUFFICIENTCREDIT);
                    break;

                // Leave, decline, cancel, wait and late cancel send only the client id. The lock
                // version and spot are not used, and the credit flag stays false for these
                // actions.
                case Api.Models.Serialize.Occurrence.Action.Leave:
                    var leave = await LeaveAsync(occurrenceId, new Models.Occurrences.Leave.Request { ClientId = onBehalfOf?.Id });
                    result.Success = leave.IsSuccessStatusCode;
                    result.Result = leave.Occurrence;
                    break;

                case Api.Models.Serialize.Occurrence.Action.Decline:
                    var decline = await DeclineAsync(occurrenceId, new Models.Occurrences.Decline.Request { ClientId = onBehalfOf?.Id });
                    result.Success = decline.IsSuccessStatusCode;
                    result.Result = decline.Occurrence;
                    break;

                case Api.Models.Serialize.Occurrence.Action.Cancel:
                    var cancel = await CancelAsync(occurrenceId, new Models.Occurrences.Cancel.Request { ClientId = onBehalfOf?.Id});
                    result.Success = cancel.IsSuccessStatusCode;
                    result.Result = cancel.Occurrence;
                    break;

                case Api.Models.Serialize.Occurrence.Action.Wait:
                    var wait = await WaitAsync(occurrenceId, new Models.Occurrences.Wait.Request { ClientId = onBehalfOf?.Id });
                    result.Success = wait.IsSuccessStatusCode;
                    result.Result = wait.Occurrence;
                    break;

                case Api.Models.Serialize.Occurrence.Action.LateCancel:
                    var lateCancel = await LateCancelAsync(occurrenceId, new Models.Occurrences.LateCancel.Request { ClientId = onBehalfOf?.Id });
                    result.Success = lateCancel.IsSuccessStatusCode;
                    result.Result = lateCancel.Occurrence;
                    break;

                // Precheck mirrors join: same request fields and same credit check, but it goes to
                // the precheck endpoint with POST.
                case Api.Models.Serialize.Occurrence.Action.Precheck:
                    var precheck = await PreCheckAsync(occurrenceId,
                        new Models.Occurrences.Join.Request
                        {
                            ClientId = onBehalfOf?.Id,
                            LockVersion = occurrenceLockVersion,
                            RoomMapSpotId = spotId
                        });
                    result.Success = precheck.IsSuccessStatusCode;
                    result.Result = precheck.Occurrence;
                    if (result.Result?.Errors?.Any() == true)
                        result.IsNotEnoughCreditsError = precheck.Occurrence.Errors.Any(x => x.Type == Brasalia.Core.Api.Models.Serialize.Error.Index.TypeEnum.INSUFFICIENTCREDIT);

                    break;
                // Any other action value falls through here and the untouched default result is
                // returned.
                default:
                    break;
            }

            return result;
        }

        /// <summary>
        /// Outcome of a performed action. Result is the occurrence returned by the server and may
        /// be null; Success copies the call's success flag; IsNotEnoughCreditsError is only ever
        /// set by join and precheck.
        /// </summary>
        public class ActionResponse
        {
            public Api.Models.Serialize.Occurrence.Form Result { get; set; }
            public bool Success { get; set; }
            public bool IsNotEnoughCreditsError { get; set; }
        }
    }
}
