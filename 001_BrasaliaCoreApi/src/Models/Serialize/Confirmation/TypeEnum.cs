using System.Runtime.Serialization;

namespace Brasalia.Core.Api.Models.Serialize.Confirmation
{
    /// <summary>
    /// The kind of confirmation, as the server names it.
    /// </summary>
    public enum TypeEnum
    {
        None,
        [EnumMember(Value = @"confirm_password")]
        Confirm_password
    }
}
