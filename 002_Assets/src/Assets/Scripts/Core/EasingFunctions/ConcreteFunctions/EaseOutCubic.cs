/*
 * Cubic ease-out: with p shifted to p − 1, it returns start + distance × ((p − 1)³ + 1), so p =
 * 0.5 covers seven eighths.
 */
namespace Assets.Scripts.Core.EasingFunctions.ConcreteFunctions {
    public class EaseOutCubic : IEasingFunction {
        public EaseType EaseType { get { return EaseType.EaseOutCubic; } }
        public float Calculate(float start, float target, float percentage) {
            percentage--;
            target -= start;
            return target * (percentage * percentage * percentage + 1f) + start;
        }
    }
}
