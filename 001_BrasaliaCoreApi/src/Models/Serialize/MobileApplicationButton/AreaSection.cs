/*
 * Targets inside the area section that a configured app button can open, each tied by EnumMember
 * to its JSON string; None, the first member, is what an unset value holds.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;
using System;
using System.Collections.Generic;

namespace Brasalia.Core.Api.Models.Serialize.MobileApplicationButton
{
    public enum AreaSection
    {
        [EnumMember(Value = "none")]
        None,
        [EnumMember(Value = "workout")]
        Workout,
        [EnumMember(Value = "announcement")]
        Announcement,
        [EnumMember(Value = "stopwatch")]
        Stopwatch,
    }
}
