/*
 * Maps enum members to and from the strings in their EnumMember attributes, using reflection on
 * each call.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace App.Platform.Extensions
{
    public static class EnumExtension
    {
        public static string ToEnumString<T>(this T type) where T : Enum
        {
            var enumType = typeof(T);
            var name = Enum.GetName(enumType, type);
            // Single throws unless the member carries exactly one EnumMember attribute.
            return enumType.GetField(name).GetCustomAttributes(typeof(EnumMemberAttribute), true)
                    .Cast<EnumMemberAttribute>().Single().Value;
        }

        public static T ToEnum<T>(string str)
        {
            var enumType = typeof(T);
            var names = Enum.GetNames(enumType);
            foreach (var name in names)
            {
                if (enumType.GetField(name).GetCustomAttributes(typeof(EnumMemberAttribute), true)
                    .Cast<EnumMemberAttribute>().Single().Value == str)
                    return (T)Enum.Parse(enumType, name);
            }

            // No match, including one that differs only in case, yields the default value of T.
            return default(T);
        }
    }
}
