/*
 * Sine ease-in: start + distance × (1 − cos(p × π/2)), with 1.5707964 standing in for π/2, so p =
 * 1 reaches target.
 */
using UnityEngine;

namespace Assets.Scripts.Core.EasingFunctions.ConcreteFunctions {
    public class EaseInSine : IEasingFunction {
        public EaseType EaseType { get { return EaseType.EaseInSine; } }
        public float Calculate(float start, float target, float percentage) {
            target -= start;
            return -target * Mathf.Cos(percentage * 1.5707964f) + target + start;
        }
    }
}
