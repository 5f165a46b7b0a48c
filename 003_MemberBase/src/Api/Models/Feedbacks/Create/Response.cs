/*
 * Response that returns the feedback under "feedback", using the same form type the create request
 * sends.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Feedbacks.Create
{
    public class Response : Brasalia.Core.Api.ResponseMessage
    {
        [JsonProperty("feedback")]
        public Member.Base.Api.Models.Serialize.Feedback.Form Feedback { get; set; }
    }
}
