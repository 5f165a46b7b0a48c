/*
 * Lists the user roles a visibility setting can name, each tied to the exact string in its
 * EnumMember attribute.
 */
using Brasalia.Core.Api.Models.Serialize;
using Newtonsoft.Json;
using System;
using System.Runtime.Serialization;

namespace Member.Base.Api.Models.Serialize.UserVisibility
{
    public enum Index
    {
        /// <summary>
        /// Only None uses a lowercase string; every other member's string is its own name in
        /// PascalCase.
        /// </summary>
        [EnumMember(Value = "none")]
        None = 0,
        [EnumMember(Value = "Client")]
        Client,
        [EnumMember(Value = "Trainer")]
        Trainer,
        [EnumMember(Value = "Manager")]
        Manager,
        [EnumMember(Value = "IndependentTrainer")]
        IndependentTrainer,
        [EnumMember(Value = "ContentProvider")]
        ContentProvider,
        [EnumMember(Value = "ContentUser")]
        ContentUser,
        [EnumMember(Value = "SjdAccountant")]
        SjdAccountant,
        [EnumMember(Value = "Administrator")]
        Administrator,
        [EnumMember(Value = "FrontHouseManager")]
        FrontHouseManager,
        /// <summary>
        /// The implicit values run from Client as 1 to FrontHouseManager as 9, so the explicit 10
        /// continues the sequence.
        /// </summary>
        [EnumMember(Value = "PtManager")]
        PtManager = 10
    }
}
