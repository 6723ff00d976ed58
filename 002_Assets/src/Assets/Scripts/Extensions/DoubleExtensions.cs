/*
 * Percentage, random-percentage and rounding helpers for double values; the percentage helpers
 * round up with Math.Ceiling.
 */
using System;
using Burst.Shared.Dto.Battle.Core;

namespace Assets.Scripts.Extensions
{
    public static class DoubleExtensions
    {
        public static double MultiplyByPercentage(this double source, int percentage)
        {
            // Example: 10.1 at 50 percent gives 5.05, rounded up to 6.
            return Math.Ceiling(source * percentage / 100d);
        }

        public static double MultiplyBy(this double source, double multiplier)
        {
            return source * multiplier;
        }

        public static double AddMultipliedByPercentage(this double source, int percentage)
        {
            // Adds the rounded-up share to the source: 200 at 10 percent gives 200 + 20 = 220.
            return source + MultiplyByPercentage(source, percentage);
        }

        public static double MultiplyByRandomPercentage(this double source, int randomRange)
        {
            // The percentage comes from Next(100 - randomRange, 100 + randomRange), e.g. Next(90,
            // 110) for a range of 10.
            return MultiplyByPercentage(source, RandomProvider.Random.Next(100 - randomRange, 100 + randomRange));
        }

        public static double AddMultipliedByRandomPercentage(this double source, int randomRange)
        {
            return source + MultiplyByRandomPercentage(source, randomRange);
        }

        public static double RoundUp(this double source, int digits)
        {
            var digit = Math.Pow(10, digits);
            // Rounds away from zero at the given decimal place. With digits 2, 1.231 gives
            // ceil(123.1)/100 = 1.24, and -1.231 gives floor(-123.1)/100 = -1.24.
            return source > 0 ? Math.Ceiling(source * digit) / digit : Math.Floor(source * digit) / digit;
        }

        /// <summary>
        /// <see cref="Math.Floor(double)"/>
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static int Floor(this double source)
        {
            return (int)Math.Floor(source);
        }

        /// <summary>
        /// <see cref="Math.Ceiling(double)"/>
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static int Ceiling(this double source)
        {
            return (int)Math.Ceiling(source);
        }

    }
}
