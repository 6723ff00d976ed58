/*
 * Random jitter around zero whose range narrows as percentage rises; start is unused.
 */
using UnityEngine;

namespace Assets.Scripts.Core.EasingFunctions.ConcreteFunctions
{
    /// <summary>
    /// Shakeというイージング関数クラス
    /// </summary>
    public class Shake : IEasingFunction
    {
        public EaseType EaseType
        {
            get { return EaseType.Shake; }
        }

        public float Calculate(float start, float target, float percentage)
        {
            // 激しさの補間
            var t = 1f - percentage;

            // With target 4 at p=0.75 the value is random in [-1, 1], and at p=1 it is 0.
            return Random.Range(-target * t, target * t);
        }
    }
}
