/*
 * Quintic ease-in: start + distance × p⁵, so p = 0.5 covers one thirty-second of the distance.
 */
namespace Assets.Scripts.Core.EasingFunctions.ConcreteFunctions {
    public class EaseInQuint : IEasingFunction {
        public EaseType EaseType { get { return EaseType.EaseInQuint; } }
        public float Calculate(float start, float target, float percentage) {
            target -= start;
            return target * percentage * percentage * percentage * percentage * percentage + start;
        }
    }
}
