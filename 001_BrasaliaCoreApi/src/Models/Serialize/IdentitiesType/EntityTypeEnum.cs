/*
 * Kinds of thing an identity type covers (none, card or mobile), with EnumMember naming the JSON
 * string for each.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;
using System;
using System.Collections.Generic;

namespace Brasalia.Core.Api.Models.Serialize.IdentitiesType
{
    public enum EntityTypeEnum
    {
        [EnumMember(Value = "none")]
        None,
        [EnumMember(Value = "card")]
        Card,
        [EnumMember(Value = "mobile")]
        Mobile,
    }
}
