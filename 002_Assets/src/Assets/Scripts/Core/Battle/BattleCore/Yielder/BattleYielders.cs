/*
 * Caches Unity yield instructions so coroutines reuse one WaitForEndOfFrame and one WaitForSeconds
 * per distinct duration. Release drops all of them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Core.Battle.BattleCore.Yielder
{
    public static class BattleYielders
    {
        private static WaitForEndOfFrame _endOfFrame;
        private static readonly Dictionary<float, WaitForSeconds> TimeInterval = new Dictionary<float, WaitForSeconds>();

        /// <summary>
        /// フレーム終了待ち
        /// </summary>
        /// <returns>フレーム終了待ち</returns>
        public static WaitForEndOfFrame WaitForEndOfFrame()
        {
            return _endOfFrame ?? (_endOfFrame = new WaitForEndOfFrame());
        }

        /// <summary>
        /// 指定時間待ち
        /// </summary>
        /// <param name="seconds">待ち時間</param>
        public static WaitForSeconds WaitForSeconds(float seconds)
        {
            // Keys are exact float values, so 0.5f and 0.50001f get separate entries. The cache
            // grows with each new duration until Release is called.
            if (!TimeInterval.ContainsKey(seconds))
            {
                TimeInterval.Add(seconds, new WaitForSeconds(seconds));
            }

            return TimeInterval[seconds];
        }
        
        /// <summary>
        /// 解放処理
        /// </summary>
        public static void Release()
        {
            // After Release, the next call to either method builds a fresh instance.
            _endOfFrame = null;

            TimeInterval.Clear();
        }
    }
}
