using System.Runtime.Serialization;

namespace Brasalia.Core.Api.Models.Serialize.Tag
{
    /// <summary>
    /// Kinds of entity a tag category applies to.
    /// </summary>
    public enum TagEntityType
    {
        None,
        [EnumMember(Value = @"service")]
        Service,
        [EnumMember(Value = @"announcement")]
        Announcement,
        [EnumMember(Value = @"announcement_category")]
        AnnouncementCategory
    }
}
