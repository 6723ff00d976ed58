/*
 * Quintic ease-in-out: with doubled p, the first half is half the distance × p⁵. The second uses p
 * − 2, whose fifth power is negative, so (p⁵ + 2)/2 climbs from 0.5 at the midpoint to 1 at p = 1.
 */
namespace Assets.Scripts.Core.EasingFunctions.ConcreteFunctions {
    public class EaseInOutQuint : IEasingFunction {
        public EaseType EaseType { get { return EaseType.EaseInOutQuint; } }
        public float Calculate(float start, float target, float percentage) {
            percentage *= 2f;
            target -= start;
            if (percentage < 1f) {
                return target * 0.5f * percentage * percentage * percentage * percentage * percentage + start;
            }

            percentage -= 2f;
            return target * 0.5f * (percentage * percentage * percentage * percentage * percentage + 2f) + start;
        }
    }
}
