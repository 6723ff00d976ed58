/*
 * Sine ease-out from start to target, following a quarter of a sine wave.
 */
using UnityEngine;

namespace Assets.Scripts.Core.EasingFunctions.ConcreteFunctions
{
    /// <summary>
    /// サイン関数状に減速するイージング関数クラス
    /// </summary>
    public class EaseOutSine : IEasingFunction
    {
        public EaseType EaseType
        {
            get { return EaseType.EaseOutSine; }
        }

        public float Calculate(float start, float target, float percentage)
        {
            target -= start;

            // sin(p·π/2) runs from 0 to 1 over p in 0–1, and p=0.5 gives about 0.707 of the span.
            return target * Mathf.Sin(percentage * ((float)System.Math.PI * 0.5f)) + start;
        }
    }
}
