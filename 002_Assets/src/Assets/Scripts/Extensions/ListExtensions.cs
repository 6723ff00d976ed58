using System.Collections.Generic;

namespace Assets.Scripts.Extensions
{
    public static class ListExtensions
    {
        /// <summary>
        /// The element at index; outside the list, false and the default value.
        /// </summary>
        public static bool TryGet<T>(this IList<T> source, int index, out T value)
        {
            if (source != null && 0 <= index && index < source.Count)
            {
                value = source[index];
                return true;
            }

            value = default(T);
            return false;
        }
    }
}
