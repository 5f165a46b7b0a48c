/*
 * Categories of diary entry, each tied by EnumMember to its JSON string.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;
using System;
using System.Collections.Generic;

namespace Brasalia.Core.Api.Models.Serialize.Diary
{
    public enum DiaryCategory
    {
        [EnumMember(Value = "excercise")]
        Excercise,
    }
}
