/*
 * Circular ease-in: returns start + distance × (1 − √(1 − p²)). A p outside −1 to 1 makes the
 * square root NaN.
 */
using UnityEngine;

namespace Assets.Scripts.Core.EasingFunctions.ConcreteFunctions {
    public class EaseInCirc : IEasingFunction {
        public EaseType EaseType { get { return EaseType.EaseInCirc; } }
        public float Calculate(float start, float target, float percentage) {
            target -= start;
            return -target * (Mathf.Sqrt(1f - percentage * percentage) - 1f) + start;
        }
    }
}
