/*
 * Back ease-in-out: doubling p runs each half over 0 to 2, and the overshoot 1.70158 scaled by
 * 1.525 (about 2.595) makes the curve dip below start early and overshoot target late, landing on
 * target at p = 1.
 */
namespace Assets.Scripts.Core.EasingFunctions.ConcreteFunctions {
    public class EaseInOutBack : IEasingFunction {
        public EaseType EaseType { get { return EaseType.EaseInOutBack; } }
        public float Calculate(float start, float target, float percentage) {
            float s = 1.70158f;
            target -= start;
            percentage *= 2f;
            if (percentage < 1f) {
                s *= 1.525f;
                return target * 0.5f * (percentage * percentage * ((s + 1f) * percentage - s)) + start;
            }

            percentage -= 2f;
            s *= 1.525f;
            return target * 0.5f * (percentage * percentage * ((s + 1f) * percentage + s) + 2f) + start;
        }
    }
}
