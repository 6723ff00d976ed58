/*
 * Quadratic ease-in-out: with doubled p, the first half is half the distance × p²; the second
 * lowers p by 1 and uses −(p(p − 2) − 1)/2, which reaches 1 at p = 1.
 */
namespace Assets.Scripts.Core.EasingFunctions.ConcreteFunctions {
    public class EaseInOutQuad : IEasingFunction {
        public EaseType EaseType { get { return EaseType.EaseInOutQuad; } }
        public float Calculate(float start, float target, float percentage) {
            percentage *= 2f;
            target -= start;
            if (percentage < 1f) {
                return target * 0.5f * percentage * percentage + start;
            }

            percentage--;
            return -target * 0.5f * (percentage * (percentage - 2f) - 1f) + start;
        }
    }
}
