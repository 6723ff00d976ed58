/*
 * Decaying wobble around zero that returns an offset scaled by target; start is ignored.
 */
using UnityEngine;

namespace Assets.Scripts.Core.EasingFunctions.ConcreteFunctions
{
    /// <summary>
    /// Punchというイージング関数クラス
    /// </summary>
    public class Punch : IEasingFunction
    {
        public EaseType EaseType
        {
            get { return EaseType.Punch; }
        }

        public float Calculate(float start, float target, float percentage)
        {
            // Both ends return exactly 0.
            if (System.Math.Abs(percentage) <= float.Epsilon) { return 0.0f; }
            if (System.Math.Abs(percentage - 1f) <= float.Epsilon) { return 0.0f; }

            const float slipSpan = 0.3f;

            // 前計算
            var t = 0.047746483f * Mathf.Asin(0.0f);

            // Asin(0) is 0, so t is 0; the sine repeats every 0.3 of percentage while 2^(-10p)
            // damps it.
            return target * Mathf.Pow(2f, -10f * percentage) * Mathf.Sin((percentage * 1.0f - t) * (Mathf.PI * 2f) / slipSpan);
        }
    }
}
