/*
 * Quartic ease-in-out: with doubled p, the first half is half the distance × p⁴; the second uses p
 * − 2, so −(p⁴ − 2)/2 rises from 0.5 at the midpoint to 1 at p = 1.
 */
namespace Assets.Scripts.Core.EasingFunctions.ConcreteFunctions {
    public class EaseInOutQuart : IEasingFunction {
        public EaseType EaseType { get { return EaseType.EaseInOutQuart; } }
        public float Calculate(float start, float target, float percentage) {
            percentage *= 2f;
            target -= start;
            if (percentage < 1f) {
                return target * 0.5f * percentage * percentage * percentage * percentage + start;
            }

            percentage -= 2f;
            return -target * 0.5f * (percentage * percentage * percentage * percentage - 2f) + start;
        }
    }
}
