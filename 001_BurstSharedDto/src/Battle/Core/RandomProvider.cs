using System;
using System.Threading;

namespace Burst.Shared.Dto.Battle.Core
{
    /// <summary>
    /// Shared random source for the battle drop and roll helpers.
    /// </summary>
    public static class RandomProvider
    {
        private static readonly ThreadLocal<Random> random =
            new ThreadLocal<Random>(() => new Random(Guid.NewGuid().GetHashCode()));

        public static Random Random
        {
            // Each thread keeps one Random with its own seed, so reads in quick succession
            // continue the same sequence.
            get { return random.Value; }
        }

        /// <summary>
        /// Upper bound is exclusive, so this gives 1–100 inclusive.
        /// </summary>
        public static int RandomNumberOf1To100 { get { return Random.Next(1, 101); } }

        /// <summary>
        /// Gives 1–1000 inclusive.
        /// </summary>
        public static int RandomNumberOf1To1000 { get { return Random.Next(1, 1001); } }
    }
}
