/*
 * Asks for appointment time slots in a window between Since and Till and returns a list of time
 * slot models. The window can be narrowed by optional trainer activity, service, location and
 * client ids.
 */
using Newtonsoft.Json;

using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Appointments.TimeSlots
{
    public class Request : Brasalia.Core.Api.RequestMessage
    {
        /// <summary>
        /// Since and Till are non-nullable DateTimes, so they always have a value and default to
        /// DateTime.MinValue if left unset.
        /// </summary>
        [JsonProperty("since")]
        public DateTime Since
        { get; set; }
        
        [JsonProperty("till")]
        public DateTime Till
        { get; set; }
        
        [JsonProperty("trainer_activity_id")]
        public long? TrainerActivityId
        { get; set; }
        
        [JsonProperty("service_id")]
        public long? ServiceId
        { get; set; }
        
        [JsonProperty("location_id")]
        public long? LocationId
        { get; set; }
        
        [JsonProperty("client_id")]
        public long? ClientId
        { get; set; }
        
    }
}
namespace Member.Base.Api.Models.Appointments.TimeSlots
{
    public class Response : Brasalia.Core.Api.ResponseMessage
    {
        [JsonProperty("time_slots")]
        public List<Member.Base.Api.Models.Serialize.TimeSlot.Index> TimeSlots
        { get; set; }
        
    }
}
