/*
 * Quadratic ease-out that maps percentage 0–1 onto start–target, slowing toward the end.
 */
using UnityEngine;

namespace Assets.Scripts.Core.EasingFunctions.ConcreteFunctions
{
    /// <summary>
    /// 2次関数状に減速するイージング関数クラス
    /// </summary>
    public class EaseOutQuad : IEasingFunction
    {
        public EaseType EaseType
        {
            get { return EaseType.EaseOutQuad; }
        }

        public float Calculate(float start, float target, float percentage)
        {
            target -= start;

            // -p(p-2) equals 2p - p², giving 0 at p=0, 0.75 at p=0.5 and 1 at p=1.
            return -target * percentage * (percentage - 2) + start;
        }
    }
}
