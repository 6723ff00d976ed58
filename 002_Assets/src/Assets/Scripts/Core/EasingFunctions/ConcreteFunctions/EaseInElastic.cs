/*
 * Elastic ease-in: p = 0 returns start and p = 1 returns target exactly. Between them, with a set
 * to the distance and phase shift 0.075, it returns start minus a sine of period 0.3 whose size
 * grows as distance × 2^(10(p − 1)), so it oscillates around start before leaping towards target.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Core.EasingFunctions.ConcreteFunctions {
    public class EaseInElastic : IEasingFunction {
        public EaseType EaseType { get { return EaseType.EaseInElastic; } }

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

            return -(a * Mathf.Pow(2f, 10f * (percentage -= 1f)) * Mathf.Sin((percentage * 1f - s) * 6.2831855f / 0.3f)) + start;
        }
    }
}
