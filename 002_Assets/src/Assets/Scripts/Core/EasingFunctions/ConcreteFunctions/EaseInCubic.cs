/*
 * Cubic ease-in: start + distance × p³, where distance is target − start; p = 0.5 covers one
 * eighth of it.
 */
namespace Assets.Scripts.Core.EasingFunctions.ConcreteFunctions {
    public class EaseInCubic : IEasingFunction {
        public EaseType EaseType { get { return EaseType.EaseInCubic; } }
        public float Calculate(float start, float target, float percentage) {
            target -= start;
            return target * percentage * percentage * percentage + start;
        }
    }
}
