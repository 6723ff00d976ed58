/*
 * Extension methods that hook a UI Button's UniRx click stream to work: running an optional
 * callback and then loading a scene through the global navigator, running an optional callback, or
 * running a callback at most once per time window. Each call adds a new subscription and discards
 * its IDisposable, so calling one of these twice on the same button makes every click do the work
 * twice.
 */
using Assets.Scripts.Components.Common;
using System;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.Extensions
{
    public static class ButtonExtensions
    {
        /// <summary>
        /// On each click, beforeLoadAction runs first when it is non-null, and only then is
        /// sceneName handed to the GlobalNavigatorController singleton with backAction passed by
        /// name.
        /// </summary>
        public static void AddListenerForNavigate(this Button btn, UnityAction beforeLoadAction, string sceneName, UnityAction backAction)
        {
            btn.OnClickAsObservable().Subscribe(_ => {
                if(beforeLoadAction != null)
                    beforeLoadAction();

                Components.Common.SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene(sceneName, backAction: backAction);
            }, OnAddListenerForNavigateError);
        }

        /// <summary>
        /// 押されたらシーンを読み込む。backAction はそのシーンの戻るボタンで呼ばれる
        /// </summary>
        public static void OnClickLoadScene(this Button btn, string sceneName, UnityAction backAction)
        {
            // Passing null for beforeLoadAction skips the pre-load step.
            btn.AddListenerForNavigate(null, sceneName, backAction);
        }

        public static void AddListenerForWait(this Button btn, Action action)
        {
            btn.OnClickAsObservable().Subscribe(_ => {
                if(action != null)
                    action();
            }, OnAddListenerForWaitError);
        }

        /// <summary>
        /// 連打防止: 押されてから interval 秒の間の次のクリックは無視する
        /// </summary>
        public static void OnClickResistOverlapAction(this Button btn, Action action, float interval = 2f)
        {
            // acceptTime lives in this closure, so each subscription keeps its own window, and its
            // start value of 0 lets the first click through. With interval 2, a click at t=10 sets
            // acceptTime to 12, a click at 11.5 is dropped, and a click at 12 runs because the
            // check is strictly less-than.
            var acceptTime = 0f;
            btn.OnClickAsObservable().Subscribe(_ => {
                // Time.realtimeSinceStartup ignores Time.timeScale, so the window still runs out
                // while the game is paused.
                if (Time.realtimeSinceStartup < acceptTime)
                    return;
                acceptTime = Time.realtimeSinceStartup + interval;
                action();
            });
        }

        private static void OnAddListenerForWaitError(Exception ex)
        {
        }

        private static void OnAddListenerForNavigateError(Exception ex)
        {
        }
    }
}
