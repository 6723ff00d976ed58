/*
 * Exponential ease-in: start + distance × 2^(10(p − 1)). At p = 0 this still gives 2⁻¹⁰, about
 * 0.001 of the distance, not exactly start.
 */
using UnityEngine;

namespace Assets.Scripts.Core.EasingFunctions.ConcreteFunctions {
    public class EaseInExpo : IEasingFunction {
        public EaseType EaseType { get { return EaseType.EaseInExpo; } }
        public float Calculate(float start, float target, float percentage) {
            target -= start;
            return target * Mathf.Pow(2f, 10f * (percentage - 1f)) + start;
        }
    }
}
