/*
 * Response holding a calendar link as a plain string under "subscribable_calendar_link"; it is
 * null if the key is absent.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Profile.SubscribeCalendar
{
    public class Response : Brasalia.Core.Api.ResponseMessage
    {
        [JsonProperty("subscribable_calendar_link")]
        public string SubscribableCalendarLink { get; set; }
    }
}
