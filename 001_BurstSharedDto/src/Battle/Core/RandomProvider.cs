using System;

namespace Burst.Shared.Dto.Battle.Core
{
    /// <summary>
    /// Shared random source for the battle drop and roll helpers.
    /// </summary>
    public static class RandomProvider
    {
        public static Random Random
        {
            // Every read builds a new Random seeded from the clock, so reads in quick succession
            // can repeat values.
            get { return new Random(); }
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
