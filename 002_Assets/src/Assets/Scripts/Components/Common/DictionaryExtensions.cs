/*
 * Copies the entries of one dictionary into another in place, and the caller chooses whether keys
 * already present keep their old value.
 */
using System.Collections.Generic;

namespace Assets.Scripts.Components.Common
{
    public static class DictionaryExtensions
    {
        /// <summary>
        /// other の要素を加える。overwrite が false なら既にあるキーの値は残す。other が null なら何もしない
        /// </summary>
        public static void Merge<TKey, TValue>(this IDictionary<TKey, TValue> source, IDictionary<TKey, TValue> other, bool overwrite)
        {
            if (other == null)
            {
                return;
            }

            foreach (var pair in other)
            {
                // With overwrite false, a key found in both keeps source's value: source {a:1}
                // merged with other {a:2, b:3} gives {a:1, b:3}.
                if (overwrite || !source.ContainsKey(pair.Key))
                {
                    source[pair.Key] = pair.Value;
                }
            }
        }
    }
}
