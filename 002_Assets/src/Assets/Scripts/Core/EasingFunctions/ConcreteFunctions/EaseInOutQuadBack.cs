/*
 * Three-phase ease with overshoot: after p is rounded to three decimals, it eases in quadratically
 * up to p = 0.25, moves linearly up to 0.95, then settles back from 1.05 × distance onto target.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Core.EasingFunctions.ConcreteFunctions {
    public class EaseInOutQuadBack : IEasingFunction {
        public EaseType EaseType { get { return EaseType.EaseInOutQuadBack; } }
        public float Calculate(float start, float target, float percentage) {
            // Rounding sends borderline values to a phase boundary; for example 0.2504 becomes
            // 0.25 and stays in the quadratic phase.
            percentage = (float)Math.Round(percentage, 3);

            if (percentage <= 0.25f) {
                target -= start;
                percentage *= 2f;
                return target * 0.5f * percentage * percentage + start;
            }
            else if (percentage <= 0.95f) {
                // The linear phase starts where the quadratic one ends: at p = 0.25, doubled p is
                // 0.5, and 0.5 × 0.5² gives one eighth of the distance. From there it runs to 1.05
                // × distance over the next 0.7 of time.
                float backStart = (target - start) * 0.5f * 0.5f * 0.5f + start;
                percentage = (percentage - 0.25f) / 0.7f;
                return Mathf.Lerp(backStart, start + (target - start) * 1.05f, percentage);
            }
            else {
                // The last 5% of time is remapped to 0 to 1 and then to −1 to 0. A quartic settles
                // from start + 1.05 × distance back to exactly target at p = 1.
                percentage = (percentage - 0.95f) / 0.05f;
                percentage--;
                float overshoot = start + (target - start) * 1.05f;
                return -1f * (target - overshoot) * ((percentage * percentage * percentage * percentage) - 1) + overshoot;
            }
        }
    }
}
