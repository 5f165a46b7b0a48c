/*
 * Request that sends a feedback form under "feedback"; the create response returns the same form
 * type.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Feedbacks.Create
{
    public class Request : Brasalia.Core.Api.RequestMessage
    {
        [JsonProperty("feedback")]
        public Member.Base.Api.Models.Serialize.Feedback.Form Feedback { get; set; }
    }
}
