/*
 * Runs the raid helper-selection guide. The first tap sets the balloon text. After a one-second
 * delay the voice advances, and the chain waits for the balloon's helper-select event. It then
 * hides the balloon and turns the event system back on. Every controller used comes from the base
 * class.
 */
using System;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.EnumValues;
using UniRx;
using UnityEngine;
using Assets.Scripts.Extensions;
using Assets.Scripts.Extensions.UniRx;

namespace Tutorial.Navigator
{
    /// <summary>
    /// レイド助っ人選択案内
    /// </summary>
    internal class RaidHelperSelectTutorialNavigator : TutorialNavigator
    {
        public RaidHelperSelectTutorialNavigator(MonoBehaviour caller, ClientTutorialState clientTutorialState, TutorialStartPrefabController startController, TutorialArrowPrefabController arrowController, TutorialBalloonPrefabController balloonController, TutorialFramePrefabController frameController, GameObject tutorialArrowPrefab, IObservable<Unit> click)
            : base(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab,click)
        {
        }

        internal override void Navigate()
        {

            // Whichever of the skip signal or a tap arrives first starts the chain, and Take(1)
            // drops the rest, so a skip bypasses the text change. The Finally action fires once
            // the delayed first event has passed and its source has completed, errored or been
            // disposed, not at the end of the whole chain.
            Observable.Merge<Unit>(new[]
            {
                // スキップ
                BalloonController.OnSkipTutorialObservableAsObservable,
                // タップしたらボイス流したら次へボタンを表示、それ以外はチュートリアル終了
                this.Click.Do(a => BalloonController.SetRaidBalloonText(Voice.助っ人をタップで選択してください))
            })
            .Take(1)
            .Delay(SkipDelay)
            .Finally(BalloonController.OnSkipTutorialObservable.OnNext)
            .Do(a => BalloonController.OnNextToVoice())
            .SelectMany(BalloonController.OnNextToHelperSelectObservableAsObservable)
            .Subscribe(_ =>
            {
                // バルーン非表示
                BalloonController.gameObject.SetActive(false);
                // イベントシステムを有効にする
                SwitchEventSystem(true);
            }, ex => ex.Log(), () => { });
        }
    }
}
