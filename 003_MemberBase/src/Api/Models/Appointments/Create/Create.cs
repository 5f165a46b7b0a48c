/*
 * Defines the request and response for creating an appointment. Request nests the client ids, an
 * optional location, the trainer activity and a recurrence block under appointment. Response
 * returns an appointment object that holds only a list of error models. Wire names come from
 * JsonProperty and, for the template enum, from EnumMember.
 */
using Newtonsoft.Json;

using System;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Appointments.Create
{
    public class Request : Brasalia.Core.Api.RequestMessage
    {
        [JsonProperty("appointment")]
        public AppointmentHash Appointment
        { get; set; }
        
        public class AppointmentHash
        {
            [JsonProperty("client_ids")]
            public long[] ClientIds
            { get; set; }
            
    
            [JsonProperty("location_id")]
            public long? LocationId
            { get; set; }
            
    
            [JsonProperty("trainer_activity_id")]
            public long TrainerActivityId
            { get; set; }
            
    
            [JsonProperty("reccurrence_attributes")]
            public ReccurrenceAttributesHash ReccurrenceAttributes
            { get; set; }
            
            public class ReccurrenceAttributesHash
            {
                /// <summary>
                /// StartsAt is a non-nullable DateTime that defaults to DateTime.MinValue when
                /// unset, while EndsAt may be left null.
                /// </summary>
                [JsonProperty("starts_at")]
                public DateTime StartsAt
                { get; set; }
                
        
                [JsonProperty("ends_at")]
                public DateTime? EndsAt
                { get; set; }
                
        
                /// <summary>
                /// Template is not nullable, so an unset template is None, the first member with
                /// value 0. Single is the only other choice.
                /// </summary>
                [JsonProperty("template")]
                public TemplateEnum Template
                { get; set; }
                public enum TemplateEnum 
                { 
                     [EnumMember(Value = "none")]
                     None,		
                     [EnumMember(Value = "single")]
                     Single,		
                }
                
            }        
        
            
        }
    }
}
namespace Member.Base.Api.Models.Appointments.Create
{
    public class Response : Brasalia.Core.Api.ResponseMessage
    {
        [JsonProperty("appointment")]
        public AppointmentHash Appointment
        { get; set; }        
    
                
        public class AppointmentHash
        {
            /// <summary>
            /// Errors is the only field mapped on the returned appointment, and Newtonsoft ignores
            /// other reply keys by default.
            /// </summary>
            [JsonProperty("errors")]
            public List<Brasalia.Core.Api.Models.Serialize.Error.Index> Errors
            { get; set; }
            
        }
    }
}
