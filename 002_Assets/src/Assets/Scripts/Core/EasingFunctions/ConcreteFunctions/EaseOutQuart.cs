/*
 * Quartic ease-out from start to target, slowing more sharply than the quadratic one.
 */
using UnityEngine;

namespace Assets.Scripts.Core.EasingFunctions.ConcreteFunctions
{
    /// <summary>
    /// 4次関数状に減速するイージング関数クラス
    /// </summary>
    public class EaseOutQuart : IEasingFunction
    {
        public EaseType EaseType
        {
            get { return EaseType.EaseOutQuart; }
        }

        public float Calculate(float start, float target, float percentage)
        {
            // With p shifted by -1, -((p-1)^4 - 1) gives 0 at p=0, 0.9375 at p=0.5 and 1 at p=1.
            --percentage;
            target -= start;

            return -target * (percentage * percentage * percentage * percentage - 1) + start;
        }
    }
}
