/*
 * Elastic ease-in-out: p = 0 returns start, and p is doubled, so a doubled value of 2 (p = 1)
 * returns target exactly. Below the midpoint it is half an elastic ease-in ringing around start,
 * and above it half an elastic ease-out ringing around target. Both halves take the distance as a
 * and use phase 0.075 with period 0.3; at doubled p = 1 the first formula gives exactly half the
 * distance, because the sine there is sin(−π/2) = −1.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Core.EasingFunctions.ConcreteFunctions {
    public class EaseInOutElastic : IEasingFunction {
        public EaseType EaseType { get { return EaseType.EaseInOutElastic; } }

        public float Calculate(float start, float target, float percentage) {
            target -= start;
            float s;
            float a = 0;

            if (Math.Abs(percentage) <= float.Epsilon)
                return start;

            if (Math.Abs((percentage /= 0.5f) - 2f) <= float.Epsilon)
                return start + target;

            if (Math.Abs(a) <= float.Epsilon || a < Mathf.Abs(target)) {
                a = target;
                s = 0.075f;
            }
            else {
                s = 0.047746483f * Mathf.Asin(target / a);
            }

            if (percentage < 1f)
                return -0.5f * (a * Mathf.Pow(2, 10f * (percentage -= 1))
                    * Mathf.Sin((percentage * 1f - s) * 6.2831855f / 0.3f)) + start;

            return a * Mathf.Pow(2f, -10f * (percentage -= 1f))
                * Mathf.Sin((percentage * 1f - s) * 6.2831855f / 0.3f) * 0.5f + target + start;
        }
    }
}
