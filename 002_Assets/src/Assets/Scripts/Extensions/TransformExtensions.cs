/*
 * Moves a transform by one frame of an eased tween, so a caller must call it every frame for as
 * long as the move lasts.
 */
using Assets.Scripts.Core.EasingFunctions;
using UnityEngine;

namespace Assets.Scripts.Extensions
{
    public static class TransformExtensions
    {
        /// <summary>
        /// startTime から duration 秒かけて start から to へ3次関数状に加速して動かす。時間を過ぎたら to に置く
        /// </summary>
        public static void EaseInCublicMoveTowards(this Transform self, float startTime, float duration, Vector3 start, Vector3 to)
        {
            EaseMoveTowards(self, EaseType.EaseInCubic, startTime, duration, start, to);
        }

        /// <summary>
        /// startTime から duration 秒かけて start から to へ2次関数状に減速して動かす。時間を過ぎたら to に置く
        /// </summary>
        public static void EaseOutQuadMoveTowards(this Transform self, float startTime, float duration, Vector3 start, Vector3 to)
        {
            EaseMoveTowards(self, EaseType.EaseOutQuad, startTime, duration, start, to);
        }

        private static void EaseMoveTowards(Transform self, EaseType easeType, float startTime, float duration, Vector3 start, Vector3 to)
        {
            // The fraction of elapsed time; for example, startTime 2, duration 0.5 and Time.time
            // 2.25 give 0.5. Before startTime the fraction is negative and is passed to the easing
            // function unchanged.
            var percentage = (Time.time - startTime) / duration;
            // At or past the end, the position is set exactly to the target, so the move ends on
            // it.
            if (percentage >= 1f)
            {
                self.position = to;
                return;
            }

            // Each axis eases with the same fraction, so the three coordinates arrive together.
            var function = EasingFunctionFactory.Create(easeType);
            self.position = new Vector3(
                function.Calculate(start.x, to.x, percentage),
                function.Calculate(start.y, to.y, percentage),
                function.Calculate(start.z, to.z, percentage));
        }
    }
}
