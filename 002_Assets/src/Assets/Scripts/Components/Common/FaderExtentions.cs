/*
 * Extension methods that start a fade on a GameObject by reusing or attaching one
 * FaderMonoBehaviour and handing it the settings, or stop it; StopFade does nothing when no fader
 * is attached.
 */
using UnityEngine;

namespace Assets.Scripts.Components.Common
{
    public static class FaderExtentions
    {
        /// <summary>
        /// GameObject.Fade(new FaderSettings()) でフェードが実行できる
        /// このGameObjectにMonoBehaviourが追加される
        /// </summary>
        /// <param name="target"></param>
        /// <param name="settings"></param>
        public static void Fade(this GameObject target, FaderSettings settings)
        {
            // MonoBehaviourを取得してセットする
            var mono = target.GetComponent<FaderMonoBehaviour>();
            if (mono == null)
            {
                mono = target.AddComponent<FaderMonoBehaviour>();
            }
            // On a newly added component this only stores the settings and Unity's Start call
            // begins the run; on a reused component the setter restarts the fade at once.
            mono.FaderSettings = settings;
        }

        /// <summary>
        /// GameObject.StopFade()執行中のフェードを停止する
        /// </summary>
        /// <param name="target"></param>
        public static void StopFade(this GameObject target)
        {
            // MonoBehaviourを取得してセットする
            var mono = target.GetComponent<FaderMonoBehaviour>();
            if (mono == null)
            {
                return;
            }

            // Only pauses the current run; the component stays attached.
            mono.StopFade();
        }
    }
}
