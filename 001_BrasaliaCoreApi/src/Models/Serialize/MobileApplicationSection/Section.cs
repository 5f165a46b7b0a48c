/*
 * App sections an entry can point to, each matched to its JSON string by EnumMember. Home is the
 * first member, so an unset Section holds Home. Schedule, ClubSchedule, MySchedule,
 * CompanySchedule and SchedulePage are separate members that differ only in the string each maps
 * to.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;
using System;
using System.Collections.Generic;

namespace Brasalia.Core.Api.Models.Serialize.MobileApplicationSection
{
    public enum Section
    {
        [EnumMember(Value = "home")]
        Home,
        [EnumMember(Value = "schedule")]
        Schedule,
        [EnumMember(Value = "club_schedule")]
        ClubSchedule,
        [EnumMember(Value = "my_schedule")]
        MySchedule,
        [EnumMember(Value = "services")]
        Services,
        [EnumMember(Value = "service_packages")]
        ServicePackages,
        [EnumMember(Value = "memberships")]
        Memberships,
        [EnumMember(Value = "trainers")]
        Trainers,
        [EnumMember(Value = "area")]
        Area,
        [EnumMember(Value = "company_schedule")]
        CompanySchedule,
        [EnumMember(Value = "mobile_packages")]
        MobilePackages,
        [EnumMember(Value = "mobile_trainers")]
        MobileTrainers,
        [EnumMember(Value = "more_services")]
        MoreServices,
        [EnumMember(Value = "schedule_page")]
        SchedulePage,
        /// <summary>
        /// The last four have upper-case names but map to singular lower-case strings.
        /// </summary>
        [EnumMember(Value = "class")]
        CLASS,
        [EnumMember(Value = "package")]
        PACKAGE,
        [EnumMember(Value = "trainer")]
        TRAINER,
        [EnumMember(Value = "merchandise")]
        MERCHANDISE,
    }
}
