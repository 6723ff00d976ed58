/*
 * Exponential ease-out from start toward target, fast early and slowing sharply.
 */
using UnityEngine;

namespace Assets.Scripts.Core.EasingFunctions.ConcreteFunctions
{
    /// <summary>
    /// エクスポネンシャルイージング関数クラス
    /// </summary>
    public class EaseOutExpo : IEasingFunction
    {
        public EaseType EaseType
        {
            get { return EaseType.EaseOutExpo; }
        }

        public float Calculate(float start, float target, float percentage)
        {
            target -= start;
            // At percentage 1 the factor is 1 - 1/1024, landing just short of target.
            return target * (-Mathf.Pow(2, -10 * percentage) + 1) + start;
        }
    }
}
