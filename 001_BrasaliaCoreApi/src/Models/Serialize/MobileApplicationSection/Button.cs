/*
 * Slots a configured app button can occupy, each tied by EnumMember to its JSON string; the two
 * home page members keep upper-case names but map to lower-case strings.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;
using System;
using System.Collections.Generic;

namespace Brasalia.Core.Api.Models.Serialize.MobileApplicationSection
{
    public enum Button
    {
        [EnumMember(Value = "button1")]
        Button1,
        [EnumMember(Value = "button2")]
        Button2,
        [EnumMember(Value = "primary")]
        Primary,
        [EnumMember(Value = "classes_button")]
        ClassesButton,
        [EnumMember(Value = "home_page_button_1")]
        HOME_PAGE_BUTTON_1,
        [EnumMember(Value = "home_page_button_2")]
        HOME_PAGE_BUTTON_2,
    }
}
