using System.Runtime.Serialization;

namespace Brasalia.Core.Api.Models.Serialize.User
{
    /// <summary>
    /// Role of a user account.
    /// </summary>
    public enum UserTypeEnum
    {
        None,
        [EnumMember(Value = @"client")]
        Client,
        [EnumMember(Value = @"trainer")]
        Trainer
    }
}
