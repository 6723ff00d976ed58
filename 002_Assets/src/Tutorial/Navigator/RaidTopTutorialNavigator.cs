/*
 * Runs the raid top guide. The first tap or skip, after a one-second delay, starts a coroutine
 * sequence on Caller. That sequence hides the start panel's canvas, deactivates the panel and then
 * asks the raid mode manager to go to mode selection. Unlike the other raid guides, it does not
 * touch the balloon or the event system itself.
 */
using System;
using System.Collections;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using Assets.Scripts.Extensions.UniRx;

namespace Tutorial.Navigator
{
    /// <summary>
    /// レイドトップ案内
    /// </summary>
    internal class RaidTopTutorialNavigator : TutorialNavigator
    {
        public RaidTopTutorialNavigator(MonoBehaviour caller, ClientTutorialState clientTutorialState, TutorialStartPrefabController startController, TutorialArrowPrefabController arrowController, TutorialBalloonPrefabController balloonController, TutorialFramePrefabController frameController, GameObject tutorialArrowPrefab, IObservable<Unit> click)
            : base(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab,click)
        {
        }

        internal override void Navigate()
        {
            // Take(1) passes only the first of skip or tap, so the coroutines are started once,
            // from its delayed event.
            Observable.Merge(new[]
            {
                // スキップ
                BalloonController.OnSkipTutorialObservableAsObservable,
                // タップしたらボイス流したら次へボタンを表示、それ以外はチュートリアル終了
                this.Click.Do(a =>
                {
                    // A tap makes the start panel fully opaque and active before it is hidden
                    // again; a skip bypasses this, so the panel keeps whatever state it had.
                    StartController.gameObject.GetComponent<CanvasGroup>().alpha = 1f;
                    StartController.gameObject.SetActive(true);
                })
            })
            .Take(1)
            .Delay(SkipDelay)
            .Finally(BalloonController.OnSkipTutorialObservable.OnNext)
            .Subscribe(_ => Caller.StartCoroutineContinue(new IEnumerator[]
            {
                GlobalNavigatorController.HideCanvasCoroutine(StartController.CurrentCanvasGroup),
                Caller.ConvertToCoroutine(() =>
                {
                    // Canvasを非アクティブに
                    StartController.gameObject.SetActive(false);
                }),
                Caller.ConvertToCoroutine(() =>
                {
                    // Unity's object truthiness check skips the call when the singleton is missing
                    // or has been destroyed.
                    if (SingletonMonoBehaviour<UIRaidModeManager>.Instance)
                    {
                        SingletonMonoBehaviour<UIRaidModeManager>.Instance.GoToRaidModeSelect();
                    }
                })
            }), ex => ex.Log(), () => { });
        }
    }
}
