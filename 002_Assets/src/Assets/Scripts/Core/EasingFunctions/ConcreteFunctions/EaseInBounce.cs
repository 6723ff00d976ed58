/*
 * Bounce ease-in made by mirroring EaseOutBounce: it runs the out-bounce on 1 − p and subtracts
 * that from the distance, which moves the bounces near start. The helper is built once in the
 * constructor.
 */
namespace Assets.Scripts.Core.EasingFunctions.ConcreteFunctions {
    public class EaseInBounce : IEasingFunction {
        private readonly EaseOutBounce _easeOutBounce;

        public EaseType EaseType { get { return EaseType.EaseInBounce; } }

        public EaseInBounce() {
            _easeOutBounce = new EaseOutBounce();
        }

        public float Calculate(float start, float target, float percentage) {
            target -= start;
            return target - _easeOutBounce.Calculate(0f, target, 1f - percentage) + start;
        }
    }
}
