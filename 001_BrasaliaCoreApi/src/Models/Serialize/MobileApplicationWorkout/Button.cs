/*
 * Entries of the app's workout area, tied by EnumMember to JSON strings; Workout and Workouts are
 * separate members mapping to "workout" and "workouts".
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;
using System;
using System.Collections.Generic;

namespace Brasalia.Core.Api.Models.Serialize.MobileApplicationWorkout
{
    public enum Button
    {
        [EnumMember(Value = "workout")]
        Workout,
        [EnumMember(Value = "workouts")]
        Workouts,
        [EnumMember(Value = "announcements")]
        Announcements,
        [EnumMember(Value = "media_files")]
        MediaFiles,
        [EnumMember(Value = "timer")]
        Timer,
        [EnumMember(Value = "stopwatch")]
        Stopwatch,
    }
}
