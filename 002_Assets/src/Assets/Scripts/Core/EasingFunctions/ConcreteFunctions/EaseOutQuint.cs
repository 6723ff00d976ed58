/*
 * Quintic ease-out from start to target, very fast at first and nearly flat at the end.
 */
using UnityEngine;

namespace Assets.Scripts.Core.EasingFunctions.ConcreteFunctions
{
    /// <summary>
    /// 5次関数状に減速するイージング関数クラス
    /// </summary>
    public class EaseOutQuint : IEasingFunction
    {
        public EaseType EaseType
        {
            get { return EaseType.EaseOutQuint; }
        }

        public float Calculate(float start, float target, float percentage)
        {
            // After the shift, (p-1)^5 + 1 gives 0 at p=0, 0.96875 at p=0.5 and 1 at p=1.
            --percentage;
            target -= start;

            return target * (percentage * percentage * percentage * percentage * percentage + 1) + start;
        }
    }
}
