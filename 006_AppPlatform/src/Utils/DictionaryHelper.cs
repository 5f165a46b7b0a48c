/*
 * Builds a dictionary from a sequence, skipping items with a null key and keeping the first item
 * for a repeated key, so duplicates never throw as they would with ToDictionary.
 */
using System;
using System.Collections.Generic;

namespace App.Platform.Utils
{
    public static class DictionaryHelper
    {
        public static IDictionary<TKey, TValue> ToDictionaryEx<TElement, TKey, TValue>  (this IEnumerable<TElement> source, Func<TElement, TKey> keyGetter, Func<TElement, TValue> valueGetter)
        {
            IDictionary<TKey, TValue> result = new Dictionary<TKey, TValue>();
            foreach(var item in source)
            {    var key = keyGetter(item);
                if (key != null && !result.ContainsKey(key))
                    result.Add(key, valueGetter(item));
            }
            return result;
        }

    }
}
