using Burst.Shared.Dto.Battle.Core;
using UnityEngine;

namespace Assets.Scripts.Extensions
{
    public static class IntExtensions
    {
        /// <summary>
        /// Convert integer value to boolean.
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static bool ToBool(this int source)
        {
            // Any nonzero value is true, including negatives.
            return source != 0;
        }

        /// <summary>
        /// Multiply integer value by specified applied value.
        /// </summary>
        /// <param name="source">source value</param>
        /// <param name="applied">float value to multiply</param>
        /// <returns></returns>
        public static int MultiplyBy(this int source, float applied)
        {
            // Rounds up, so 3 times 1.5f gives 4.5, which becomes 5.
            return Mathf.CeilToInt(source * applied);
        }

        /// <summary>
        /// Multiply integer value by specified percentage.
        /// Result will be rounded up.
        /// </summary>
        /// <param name="source">source value</param>
        /// <param name="percentage">percentage to multiply</param>
        /// <returns></returns>
        public static int MultiplyByPercentage(this int source, int percentage)
        {
            // Rounds toward positive infinity. 7 at 30 gives 2.1, which becomes 3. -7 at 30 gives
            // -2.1, which becomes -2.
            return Mathf.CeilToInt((float)source * percentage / 100.0f);
        }

        /// <summary>
        /// Multiply integer value by specified percentage.
        /// </summary>
        /// <param name="source">source value</param>
        /// <param name="percentage">percentage to multiply</param>
        /// <param name="ceiling">
        /// round up the result or not
        /// If false is specified, decimal places of result will be truncated.
        /// </param>
        /// <returns></returns>
        public static int MultiplyByPercentage(this int source, long percentage, bool ceiling = true)
        {
            // The math is done in float. With ceiling false, the cast truncates toward zero, so 7
            // at 30 gives 2 instead of 3.
            var result = (float)source * percentage / 100.0f;
            return (int)(ceiling ? Mathf.CeilToInt(result) : result);
        }

        public static long MultiplyByPercentage(this long source, int percentage, bool ceiling = true)
        {
            var result = (float)source * percentage / 100.0f;
            // The math also goes through float here, even though both source and result are long.
            return (long) (ceiling ? Mathf.Ceil(result) : result);
        }

        /// <summary>
        /// Multiply integer value by specified percentage then add calculated result to source value.
        /// Calculated result will be rounded up.
        /// </summary>
        /// <param name="source">source value</param>
        /// <param name="percentage">percentage to multiply</param>
        /// <returns></returns>
        public static int AddMultipliedByPercentage(this int source, int percentage)
        {
            // The added part is rounded up on its own. 7 at 30 gives 7 + 3 = 10, and 100 at 15
            // gives 115.
            return source + MultiplyByPercentage(source, percentage);
        }

        public static int CalcPercentage(this int source, int denominator, bool ceiling = true)
        {
            // A zero denominator gives 0 instead of a division result. 1 of 3 is 33.33, which
            // gives 34 with ceiling and 33 without.
            var value = denominator != 0 ? source * 100f / denominator : 0f;
            return (int)(ceiling ? Mathf.CeilToInt(value) : value);
        }

        public static long CalcPercentage(this long source, long denominator, bool ceiling = true)
        {
            // A zero denominator gives 0 here as well.
            var value = denominator != 0 ? source * 100f / denominator : 0f;
            return (long) (ceiling ? Mathf.Ceil(value) : value);
        }


        /// <summary>
        /// Multiply integer value by randomized a percentage.
        /// Result will be rounded up.
        /// </summary>
        /// <param name="source">source value</param>
        /// <param name="randomRange">range of a percentage to multiply</param>
        /// <returns></returns>
        public static int MultiplyByRandomPercentage(this int source, int randomRange)
        {
            // The same rounding applies as in MultiplyByPercentage(int, int), with a random
            // percentage near 100.
            return MultiplyByPercentage(source, RandomProvider.Random.Next(100 - randomRange, 100 + randomRange));
        }

        /// <summary>
        /// Multiply integer value by randomized a percentage then add calculated result to source value.
        /// Calculated result will be rounded up.
        /// </summary>
        /// <param name="source">source value</param>
        /// <param name="randomRange">range of a percentage to multiply</param>
        /// <returns></returns>
        public static int AddMultipliedByRandomPercentage(this int source, int randomRange)
        {
            return source + MultiplyByRandomPercentage(source, randomRange);
        }

        /// <summary>
        /// Hash codes are calculated with XOR operators.
        /// A calculed hash code will be ruined if all hash code values are same.
        /// Use like this to avoid the problem:
        /// <code>return h1 ^ h2;</code>
        /// <code>return h1 + h2;</code>
        /// <code>return 3 * h1 + h2;</code>
        /// </summary>
        /// <param name="h1">From GetHashCode</param>
        /// <param name="h2">From GetHashCode</param>
        /// <returns></returns>
        public static int CombineHashCodes(this int h1, int h2)
        {
            // (h1 << 5) + h1 equals h1 * 33 and wraps on overflow in the default unchecked
            // context. Unlike a plain XOR, equal inputs do not cancel to 0: 1 and 1 give 33 ^ 1 =
            // 32.
            return ((h1 << 5) + h1) ^ h2;
        }

        /// <summary>
        /// 端末の地域設定に依らない数字の文字列
        /// </summary>
        public static string BurstToString(this int source)
        {
            return source.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
