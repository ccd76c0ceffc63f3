/*
 * Extension helpers for dictionaries: lookups that fall back to a default instead of throwing on a
 * missing key, building a case-insensitive dictionary from any sequence, and turning a key/value
 * pair into a named tuple.
 */
using System;
using System.Collections.Generic;

namespace Renlerio.Core.Utility.Collections
{
    public static class DictionaryExt
    {
        public static TResult SafeGetValue<TKey, TResult>(this Dictionary<TKey, TResult> dict, TKey key, TResult defaultValue)
        {
            // A missing key yields defaultValue, but a null key still throws, as
            // Dictionary.TryGetValue does.
            return dict.TryGetValue(key, out var res) ? res : defaultValue;
        }

        public static TResult SafeGetValue<TKey, TResult>(this Dictionary<TKey, TResult> dict, TKey key)
        {
            return SafeGetValue(dict, key, default(TResult));
        }

        public static CaseInsensitiveDictionary<TElement> ToCaseInsensitiveDictionary<TSource, TElement>(this IEnumerable<TSource> source, Func<TSource, string> fnKey, Func<TSource, TElement> fnElement)
        {
            if (source == null) throw new ArgumentNullException(nameof(source), @"Source cannot be NULL.");
            if (fnKey == null) throw new ArgumentNullException(nameof(fnKey), @"Key function cannot be NULL.");
            if (fnElement == null) throw new ArgumentNullException(nameof(fnElement), @"Element function cannot be NULL.");

            var dict = new CaseInsensitiveDictionary<TElement>();
            // Keys that differ only in case collide, so an "Id" after "ID" makes Add throw; both
            // functions run once per element, in source order.
            foreach (var element in source) dict.Add(fnKey(element), fnElement(element));
            return dict;
        }

        /// <summary>
        /// Converts a KeyValuePair to a ValueTuple!
        /// </summary>
        public static (TKey Key, TValue Value) ConvertToTuple<TKey, TValue>(this KeyValuePair<TKey, TValue> kvp) => (kvp.Key, kvp.Value);
    }
}
