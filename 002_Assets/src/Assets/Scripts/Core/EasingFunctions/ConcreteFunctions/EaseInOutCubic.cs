/*
 * Cubic ease-in-out: dividing p by 0.5 doubles it. The first half is half the distance times p³;
 * the second shifts p by −2, so (p³ + 2)/2 rises to 1 at p = 1.
 */
namespace Assets.Scripts.Core.EasingFunctions.ConcreteFunctions {
    public class EaseInOutCubic : IEasingFunction {
        public EaseType EaseType { get { return EaseType.EaseInOutCubic; } }
        public float Calculate(float start, float target, float percentage) {
            percentage /= 0.5f;
            target -= start;
            if (percentage < 1f) {
                return target * 0.5f * percentage * percentage * percentage + start;
            }

            percentage -= 2f;
            return target * 0.5f * (percentage * percentage * percentage + 2f) + start;
        }
    }
}
