/*
 * Back ease-out: with p shifted to p − 1, distance × ((p−1)²(2.70158(p−1) + 1.70158) + 1)
 * overshoots target, then settles on it at p = 1.
 */
namespace Assets.Scripts.Core.EasingFunctions.ConcreteFunctions {
    public class EaseOutBack : IEasingFunction {
        public EaseType EaseType { get { return EaseType.EaseOutBack; } }
        public float Calculate(float start, float target, float percentage) {
            target -= start;
            percentage--;
            return target * (percentage * percentage * (2.70158f * percentage + 1.70158f) + 1f) + start;
        }
    }
}
