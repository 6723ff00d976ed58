/*
 * Quadratic ease-in: start + distance × p², so p = 0.5 covers a quarter of the distance.
 */
namespace Assets.Scripts.Core.EasingFunctions.ConcreteFunctions {
    public class EaseInQuad : IEasingFunction {
        public EaseType EaseType { get { return EaseType.EaseInQuad; } }
        public float Calculate(float start, float target, float percentage) {
            target -= start;
            return target * percentage * percentage + start;
        }
    }
}
