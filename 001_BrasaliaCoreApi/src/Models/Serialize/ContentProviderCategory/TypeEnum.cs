/*
 * Product kinds with their JSON strings; None is 0 and has no string, so an unset value is None.
 */
using System.Runtime.Serialization;

namespace Brasalia.Core.Api.Models.Serialize.ContentProviderCategory
{
    /// <summary>
    /// Kinds of content-provider products the club sells.
    /// </summary>
    public enum TypeEnum
    {
        None,
        [EnumMember(Value = @"merchandise")]
        Merchandise,
        [EnumMember(Value = @"program")]
        Program,
        [EnumMember(Value = @"video")]
        Video,
        [EnumMember(Value = @"workout")]
        Workout,
        [EnumMember(Value = @"service")]
        Service,
    }
}
