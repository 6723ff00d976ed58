/*
 * Bounce ease-out built from four parabolas of curvature 7.5625, split at p = 4/11, 8/11 and
 * 10/11. The first rises from start to target. Each later arc dips at its centre to 0.75, 0.9375
 * and then 0.984375 of the distance, and meets target again at its ends, so p = 1 lands on target.
 */
namespace Assets.Scripts.Core.EasingFunctions.ConcreteFunctions {
    public class EaseOutBounce : IEasingFunction {
        public EaseType EaseType { get { return EaseType.EaseOutBounce; } }
        public float Calculate(float start, float target, float percentage) {
            target -= start;
            if (percentage < 0.36363637f) {
                return target * (7.5625f * percentage * percentage) + start;
            }

            if (percentage < 0.72727275f) {
                percentage -= 0.54545456f;
                return target * (7.5625f * percentage * percentage + 0.75f) + start;
            }

            if (percentage < 0.9090909090909091) {
                percentage -= 0.8181818f;
                return target * (7.5625f * percentage * percentage + 0.9375f) + start;
            }
            else {
                percentage -= 0.95454544f;
                return target * (7.5625f * percentage * percentage + 0.984375f) + start;
            }
        }
    }
}
