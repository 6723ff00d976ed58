/*
 * Circular ease-out: with p shifted to p − 1, it returns start + distance × √(1 − (p − 1)²); a p
 * outside 0 to 2 gives NaN.
 */
using UnityEngine;

namespace Assets.Scripts.Core.EasingFunctions.ConcreteFunctions {
    public class EaseOutCirc : IEasingFunction {
        public EaseType EaseType { get { return EaseType.EaseOutCirc; } }
        public float Calculate(float start, float target, float percentage) {
            percentage--;
            target -= start;
            return target * Mathf.Sqrt(1f - percentage * percentage) + start;
        }
    }
}
