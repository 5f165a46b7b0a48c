/*
 * Holds three enums for service package settings: pause allowance, payment type and expiry period
 * unit.
 */
using Brasalia.Core.Api.Models.Serialize;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using System.Runtime.Serialization;

namespace Member.Base.Api.Models.Serialize.ServicePackage
{
    public enum PauseAllowanceType
    {
        [EnumMember(Value = "none")]
        None = 0,
        [EnumMember(Value = "endless")]
        Endless = 1,
        [EnumMember(Value = "limited")]
        Limited = 2
    }

    /// <summary>
    /// This enum has no EnumMember attributes, so its values run 0 to 3 by position and any string
    /// form uses the member name, such as "Installment".
    /// </summary>
    public enum PaymentType
    {
        None,
        Regular,
        Installment,
        Immediate,
    }

    public enum ExpiresPeriodTypeEnum
    {
        [EnumMember(Value = "none")]
        None = 0,
        [EnumMember(Value = "day")]
        Day = 1,
        [EnumMember(Value = "week")]
        Week = 2,
        [EnumMember(Value = "month")]
        Month = 3,
    }
}
