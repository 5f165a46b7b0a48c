/*
 * Turns optional ids into arrays for requests, returning null rather than an empty array, so a
 * missing filter and an empty one come out the same.
 */
using System.Collections.Generic;
using System.Linq;

namespace App.Platform.Api
{
    public static class RequestHelper
    {
        public static long[] NullOrArray(this IEnumerable<long> ids)
        {
            var array = ids?.ToArray();
            return array == null || array.Length == 0 ? null : array;
        }

        public static long[] NullOrArray(long? ids)
        {
           // A value of 5 becomes [5]; null stays null.
           return ids == null ? null : new []{ids.Value};
        }

        public static string[] NullOrArray(IEnumerable<string> ids)
        {
            var array = ids?.ToArray();
            return array == null || array.Length == 0 ? null : array;
        }

        public static string[] NullOrArray(string id)
        {
            // Both null and an empty string map to null.
            return string.IsNullOrEmpty(id) ? null : new []{id};
        }
    }
}
