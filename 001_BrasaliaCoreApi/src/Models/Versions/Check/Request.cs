/*
 * Version-check body naming an app and a platform.
 */
using System.Runtime.Serialization;

using Newtonsoft.Json;

namespace Brasalia.Core.Api.Models.Versions.Check
{
    public class Request : RequestMessage
    {
        #region App

        [JsonProperty(PropertyName = @"app")]
        public string App { get; set; }

        #endregion

        #region Platform

        [JsonProperty(PropertyName = @"platform")]
        public PlatformEnum Platform { get; set; }

        /// <summary>
        /// IPhoneOS is written as ios through EnumMember. An unset Platform defaults to None, whose
        /// value is none.
        /// </summary>
        public enum PlatformEnum
        {
            [EnumMember(Value = @"none")]
            None,
            [EnumMember(Value = @"ios")]
            IPhoneOS,
            [EnumMember(Value = @"android")]
            Android
        }

        #endregion
    }
}
