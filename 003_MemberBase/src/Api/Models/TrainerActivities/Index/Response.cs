/*
 * Response listing trainer activities under trainer_activities, each as a TrainerActivity Index
 * serialize model.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.TrainerActivities.Index
{
    public class Response : Brasalia.Core.Api.ResponseMessage
    {
        [JsonProperty("trainer_activities")]
        public List<Member.Base.Api.Models.Serialize.TrainerActivity.Index> TrainerActivities { get; set; }
    }
}
