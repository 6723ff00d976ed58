using UnityEngine;

namespace Assets.Scripts.Core.EasingFunctions.ConcreteFunctions {
    public class EaseInOutSine : IEasingFunction {
        public EaseType EaseType { get { return EaseType.EaseInOutSine; } }
        public float Calculate(float start, float target, float percentage) {
            target -= start;
            // Uses sin(p × π/2): it starts fast and eases into target.
            return target * Mathf.Sin(percentage * 1.5707964f) + start;
        }
    }
}
