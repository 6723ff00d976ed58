/*
 * Spring ease from start to target that overshoots, then settles.
 */
using UnityEngine;

namespace Assets.Scripts.Core.EasingFunctions.ConcreteFunctions
{
    public class Spring : IEasingFunction
    {
        public EaseType EaseType
        {
            get { return EaseType.Spring; }
        }

        public float Calculate(float start, float target, float percentage)
        { 
            // Clamping keeps 1 - p non-negative, because Pow of a negative base to 2.2 is NaN.
            percentage = Mathf.Clamp01(percentage);
            // The factor is 0 at p=0, about 1.05 at p=0.5 and 1 at p=1.
            percentage = (Mathf.Sin(percentage * Mathf.PI * (0.2f + 2.5f * percentage * percentage * percentage)) * Mathf.Pow(1f - percentage, 2.2f) + percentage) * (1f + 1.2f * (1f - percentage));
            return start + (target - start) * percentage;
        }
    }
}
