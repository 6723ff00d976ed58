using UnityEngine;

namespace Assets.Scripts.Core.EasingFunctions.ConcreteFunctions {
    public class EaseInOutSine : IEasingFunction {
        public EaseType EaseType { get { return EaseType.EaseInOutSine; } }
        public float Calculate(float start, float target, float percentage) {
            target -= start;
            // Uses -(cos(p × π) - 1) / 2: it starts slow, speeds up, and eases into target.
            return -target / 2f * (Mathf.Cos(Mathf.PI * percentage) - 1f) + start;
        }
    }
}
