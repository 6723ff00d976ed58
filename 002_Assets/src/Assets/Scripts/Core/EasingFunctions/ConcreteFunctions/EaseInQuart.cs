/*
 * Quartic ease-in: start + distance × p⁴, so p = 0.5 covers one sixteenth of the distance.
 */
namespace Assets.Scripts.Core.EasingFunctions.ConcreteFunctions {
    public class EaseInQuart : IEasingFunction {
        public EaseType EaseType { get { return EaseType.EaseInQuart; } }
        public float Calculate(float start, float target, float percentage) {
            target -= start;
            return target * percentage * percentage * percentage * percentage + start;
        }
    }
}
