/*
 * Reads and writes a Holder with a plain and a nullable PlatformEnum, using Newtonsoft.Json with
 * TolerantEnumConverter as its only converter. The tests pin three rules. Known values match by
 * wire name or member name in any case. Unknown strings or numbers become None, or null for the
 * nullable property. Writing uses the wire names.
 */
using App.Platform.Api.JsonConverters;
using Newtonsoft.Json;
using Xunit;
using PlatformEnum = Brasalia.Core.Api.Models.Versions.Check.Request.PlatformEnum;

namespace Program.Tests.Platform
{
    /// <summary>
    /// Server enum values the app does not know must not break reading a reply.
    /// </summary>
    public class TolerantEnumConverterTests
    {
        public class Holder
        {
            [JsonProperty(PropertyName = @"platform")]
            public PlatformEnum Platform { get; set; }

            [JsonProperty(PropertyName = @"maybe")]
            public PlatformEnum? Maybe { get; set; }
        }

        /// <summary>
        /// Shared by every read and write here, so all of them go through the same converter.
        /// </summary>
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            Converters = { new TolerantEnumConverter() }
        };

        private static Holder Read(string json) => JsonConvert.DeserializeObject<Holder>(json, Settings);

        [Fact]
        public void Known_values_are_read_by_wire_name_or_member_name_in_any_case()
        {
            // "ios" is the wire name of IPhoneOS, "ANDROID" is Android in upper case, and
            // "iphoneos" is the member name in lower case.
            Assert.Equal(PlatformEnum.IPhoneOS, Read("{\"platform\":\"ios\"}").Platform);
            Assert.Equal(PlatformEnum.Android, Read("{\"platform\":\"ANDROID\"}").Platform);
            Assert.Equal(PlatformEnum.IPhoneOS, Read("{\"platform\":\"iphoneos\"}").Platform);
        }

        [Fact]
        public void An_unknown_value_becomes_None_or_null_instead_of_failing()
        {
            Assert.Equal(PlatformEnum.None, Read("{\"platform\":\"windows\"}").Platform);
            // A number is also read as None here.
            Assert.Equal(PlatformEnum.None, Read("{\"platform\":7}").Platform);
            // The nullable property gets null rather than None for an unknown value.
            Assert.Null(Read("{\"maybe\":\"windows\"}").Maybe);
            Assert.Equal(PlatformEnum.Android, Read("{\"maybe\":\"android\"}").Maybe);
        }

        [Fact]
        public void Values_are_written_with_their_wire_names()
        {
            var json = JsonConvert.SerializeObject(new Holder { Platform = PlatformEnum.IPhoneOS, Maybe = PlatformEnum.Android }, Settings);

            // Properties are written in declaration order, each with its wire name.
            Assert.Equal("{\"platform\":\"ios\",\"maybe\":\"android\"}", json);
        }
    }
}
