/*
 * Adds an inclusive range check for IComparable types; both bounds count, so 5.InBetween(1, 5) is
 * true.
 */
using System;

namespace Assets.Scripts.Extensions
{
    /// <summary>
    /// Extensions for <see cref="IComparable{T}"/>
    /// </summary>
    public static class ComparableExtensions
    {
        public static bool InBetween<T>(this T value, T min, T max)
            where T : IComparable<T>
        {
            return value.CompareTo(min) >= 0 && value.CompareTo(max) <= 0;
        }
    }
}
