/*
 * Bounce ease-in-out: below p = 0.5 it halves EaseInBounce run on 2p; from 0.5 on it halves
 * EaseOutBounce run on 2p − 1 and adds half the distance, so both halves meet at the midpoint.
 * Both helpers are built once.
 */
namespace Assets.Scripts.Core.EasingFunctions.ConcreteFunctions {
    public class EaseInOutBounce : IEasingFunction {
        private readonly EaseInBounce _easeInBounce;
        private readonly EaseOutBounce _easeOutBounce;

        public EaseType EaseType { get { return EaseType.EaseInOutBounce; } }

        public EaseInOutBounce() {
            _easeInBounce = new EaseInBounce();
            _easeOutBounce = new EaseOutBounce();
        }

        public float Calculate(float start, float target, float percentage) {
            target -= start;
            return percentage < 0.5f
            ? _easeInBounce.Calculate(0f, target, percentage * 2f) * 0.5f + start
            : _easeOutBounce.Calculate(0f, target, percentage * 2f - 1f) * 0.5f + target * 0.5f + start;
        }
    }
}
