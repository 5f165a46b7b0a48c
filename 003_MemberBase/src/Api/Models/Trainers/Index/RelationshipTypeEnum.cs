/*
 * Lists relationship kinds, each serialized as the snake_case string in its EnumMember attribute,
 * with explicit numbers 0 to 5 and None as the default.
 */
using Brasalia.Core.Api.Models.Serialize;
using Brasalia.Core.Api;
using System;
using System.Runtime.Serialization;

namespace Member.Base.Api.Models.Trainers.Index
{
    public enum RelationshipTypeEnum
    {
        [EnumMember(Value = "none")]
        None = 0,
        [EnumMember(Value = "has_package_with")]
        HasPackageWith = 1,
        [EnumMember(Value = "has_booking_with")]
        HasBookingWith = 2,
        [EnumMember(Value = "has_assessment_with")]
        HasAssessmentWith = 3,
        [EnumMember(Value = "has_workout_from")]
        HasWorkoutFrom = 4,
        [EnumMember(Value = "is_allocated_to")]
        IsAllocatedTo = 5,
    }
}
