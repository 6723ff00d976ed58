/*
 * Circular ease-in-out: p is doubled; below 1 it is the circular ease-in over half the distance,
 * otherwise p − 2 mirrors it, reaching target at p = 1. A doubled p beyond 2 gives NaN.
 */
using UnityEngine;

namespace Assets.Scripts.Core.EasingFunctions.ConcreteFunctions {
    public class EaseInOutCirc : IEasingFunction {
        public EaseType EaseType { get { return EaseType.EaseInOutCirc; } }
        public float Calculate(float start, float target, float percentage) {
            percentage *= 2f;
            target -= start;
            if (percentage < 1f) {
                return -target * 0.5f * (Mathf.Sqrt(1f - percentage * percentage) - 1f) + start;
            }

            percentage -= 2;
            return target * 0.5f * (Mathf.Sqrt(1f - percentage * percentage) + 1f) + start;
        }
    }
}
