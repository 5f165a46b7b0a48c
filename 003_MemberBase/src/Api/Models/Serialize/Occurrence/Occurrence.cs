/*
 * Declares what every bookable occurrence exposes and the Action values it can carry. Members are
 * read-only except the two booking-window values, which implementers must let callers set. Each
 * Action is serialized as the snake_case string in its EnumMember attribute, with None as the
 * default 0.
 */
using Brasalia.Core.Api.Models.Serialize;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design.Serialization;
using System.Runtime.Serialization;

namespace Member.Base.Api.Models.Serialize.Occurrence
{
    public interface IOccurrence
    {
        DateTime OccursAt { get; }
        TimeSpan Duration { get; }
        string Place { get; }
        string ServiceTitle { get; }
        long Id { get; }
        long ServiceId { get; }
        long ServiceCategoryId { get; }
        bool IsReadonly { get; }
        /// <summary>
        /// Fully qualified so that it names the Action enum below and not the System.Action
        /// delegate.
        /// </summary>
        List<Member.Base.Api.Models.Serialize.Occurrence.Action> Actions { get; }
        long? RestrictToBookInAdvanceTimeInHours { get; set; }
        int? SecondsUntilBookingOpen { get; set; }
    }

    public enum Action
    {
        [EnumMember(Value = "none")]
        None = 0,
        [EnumMember(Value = "join")]
        Join = 1,
        [EnumMember(Value = "cancel")]
        Cancel = 2,
        [EnumMember(Value = "leave")]
        Leave = 3,
        [EnumMember(Value = "decline")]
        Decline = 4,
        [EnumMember(Value = "late_cancel")]
        LateCancel = 5,
        [EnumMember(Value = "wait")]
        Wait = 6,
        [EnumMember(Value = "precheck")]
        Precheck = 7
    }
}
