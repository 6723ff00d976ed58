/*
 * Straight-line interpolation from start to target with no easing.
 */
namespace Assets.Scripts.Core.EasingFunctions.ConcreteFunctions
{
    /// <summary>
    /// リニアイージング関数クラス
    /// </summary>
    public class Linear : IEasingFunction
    {
        public EaseType EaseType
        {
            get { return EaseType.Linear; }
        }

        public float Calculate(float start, float target, float percentage)
        {
            // Mathf.Lerp clamps percentage to 0–1, so inputs outside that range return start or
            // target.
            return UnityEngine.Mathf.Lerp(start, target, percentage);
        }
    }
}
