/*
 * Elastic ease-out: p = 0 returns start and p = 1 returns target exactly. Between them it adds to
 * target a decaying sine of size distance × 2^(−10p), with period 0.3 and phase 0.075, so the
 * value overshoots and rings into place.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Core.EasingFunctions.ConcreteFunctions {
    public class EaseOutElastic : IEasingFunction {
        public EaseType EaseType { get { return EaseType.EaseOutElastic; } }

        public float Calculate(float start, float target, float percentage) {
            target -= start;
            float s;
            float a = 0;

            if (Math.Abs(percentage) <= float.Epsilon)
                return start;

            if (Math.Abs((percentage /= 1f) - 1f) <= float.Epsilon)
                return start + target;

            if (Math.Abs(a) <= float.Epsilon || a < Mathf.Abs(target)) {
                a = target;
                s = 0.075f;
            }
            else {
                s = 0.047746483f * Mathf.Asin(target / a);
            }

            return a * Mathf.Pow(2f, -10f * percentage) * Mathf.Sin((percentage * 1f - s) * 6.2831855f / 0.3f) + target + start;
        }
    }
}
