/*
 * Back ease-in: with distance = target − start, the factor p²(2.70158p − 1.70158) first dips below
 * start, then reaches target at p = 1.
 */
using UnityEngine;

namespace Assets.Scripts.Core.EasingFunctions.ConcreteFunctions {
    public class EaseInBack : IEasingFunction {
        public EaseType EaseType { get { return EaseType.EaseInBack; } }
        public float Calculate(float start, float target, float percentage) {
            target -= start;
            return target * percentage * percentage * (2.70158f * percentage - 1.70158f) + start;
        }
    }
}
