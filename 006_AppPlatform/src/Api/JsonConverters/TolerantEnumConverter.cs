/*
 * Reads and writes enum values in JSON without failing on unknown input. Strings are matched
 * against member names and then against EnumMember values, ignoring case. Integers are accepted
 * only when the enum defines them, and anything else falls back to a default member, or to null
 * for a nullable enum. Writing emits a member's EnumMember value when it has one and its name
 * otherwise.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace App.Platform.Api.JsonConverters
{
    public class TolerantEnumConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            // Unwraps Nullable<T>, so this converter claims both an enum type and its nullable
            // form.
            var type = IsNullableType(objectType) ? Nullable.GetUnderlyingType(objectType) : objectType;
            return type.IsEnum;
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            bool isNullable = IsNullableType(objectType);
            var enumType = isNullable ? Nullable.GetUnderlyingType(objectType) : objectType;
            string[] names = Enum.GetNames(enumType);
            if (reader.TokenType == JsonToken.String)
            {
                var enumText = reader.Value?.ToString();
                if (!string.IsNullOrEmpty(enumText))
                {
                    // Example: with members None and Active, the text "ACTIVE" matches Active here
                    // by name.
                    string match = names.FirstOrDefault(n => string.Equals(n, enumText, StringComparison.OrdinalIgnoreCase));
                    if (match != null)
                    {
                        return Enum.Parse(enumType, match);
                    }
                    else
                    {
                        //probably an enum member with a custom value set using the converter
                        var memberMatch = enumType.GetMembers().FirstOrDefault(x => x.GetCustomAttributes(false).OfType<EnumMemberAttribute>().FirstOrDefault(n => string.Equals(n.Value, enumText, StringComparison.OrdinalIgnoreCase)) != null);
                        // When no name matches, the member whose EnumMember value equals the text,
                        // again ignoring case, is parsed by its member name.
                        if (memberMatch != default)
                        {
                            return Enum.Parse(enumType, memberMatch.Name);
                        }
                    }
                }
            }
            else if (reader.TokenType == JsonToken.Integer)
            {
                var enumVal = Convert.ToInt32(reader.Value);
                // Values are compared numerically so that enums of any underlying type are
                // supported.
                if (Enum.GetValues(enumType).Cast<object>().Any(v => Convert.ToDecimal(v) == enumVal))
                {
                    return Enum.Parse(enumType, enumVal.ToString());
                }
            }

            // Reached for null tokens, empty or unmatched text, undefined integers and any other
            // token type. A nullable target gets null. Otherwise the member named None (ignoring
            // case) is used, or the first declared name if there is none, so with None and Active
            // the text "unknown" or the integer 7 yields None.
            if (!isNullable)
            {
                string defaultName = names.FirstOrDefault(n => string.Equals(n, "None", StringComparison.OrdinalIgnoreCase));
                if (defaultName == null)
                    defaultName = names.First();
                return Enum.Parse(enumType, defaultName);
            }
            return null;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // The ToString name is the fallback when the value is not an enum or its member
            // carries no EnumMember value.
            var strValue = value.ToString();
            if (value is Enum enumValue)
            {
                var enumType = value.GetType();
                var nullable = IsNullableType(enumType) ? Nullable.GetUnderlyingType(enumType) : enumType;
                if (nullable != null)
                {
                    var memberInfos = nullable.GetMember(enumValue.ToString());
                    if (memberInfos.Length > 0)
                    {
                        strValue = memberInfos[0].GetCustomAttributes(false).OfType<EnumMemberAttribute>().FirstOrDefault()?.Value ?? strValue;
                    }
                }
            }
            writer.WriteValue(strValue);
        }

        private bool IsNullableType(Type t)
        {
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Nullable<>);
        }
    }
}
