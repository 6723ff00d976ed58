/*
 * Exponential ease-in-out: with doubled p, the first half is half the distance × 2^(10(p − 1)) and
 * the second is half the distance × (2 − 2^(−10(p − 1))); at p = 0.5 both give the midpoint.
 */
using UnityEngine;

namespace Assets.Scripts.Core.EasingFunctions.ConcreteFunctions {
    public class EaseInOutExpo : IEasingFunction {
        public EaseType EaseType { get { return EaseType.EaseInOutExpo; } }
        public float Calculate(float start, float target, float percentage) {
            percentage *= 2f;
            target -= start;
            if (percentage < 1f) {
                return target * 0.5f * Mathf.Pow(2f, 10f * (percentage - 1f)) + start;
            }

            percentage--;
            return target * 0.5f * (-Mathf.Pow(2f, -10f * percentage) + 2f) + start;
        }
    }
}
