/*
 * String helpers for display: one takes the first space-separated word of a name, the other trims
 * leading '[' characters from a title.
 */
using System.Linq;

namespace Member.Frame.Extensions
{
    public static class StringExtension
    {
        public static string GetFirstName(this string fullName)
        {
            if (!string.IsNullOrEmpty(fullName))
            {
                // "first last" yields "first", and a leading space yields an empty string.
                return fullName.Split(' ').FirstOrDefault();
            }

            return fullName;
        }

        public static string RemoveAwesomeBracketForFastSorting(this string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                // "[[Yoga" becomes "Yoga"; only brackets at the start are removed.
                return value.TrimStart('[');
            }

            return value;
        }
    }
}
