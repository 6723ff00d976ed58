/*
 * Runs the raid party-selection guide, started by a tap or skip. After a one-second delay the
 * voice advances and the arrow hides on the replay event. The balloon then hides and the event
 * system turns back on after the following replay event.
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
    /// レイドパーティ選択案内
    /// </summary>
    internal class RaidPartySelectTutorialNavigator : TutorialNavigator
    {
        /// <summary>
        /// Forwards every argument unchanged to the base constructor, which also hides the arrow.
        /// </summary>
        public RaidPartySelectTutorialNavigator(MonoBehaviour caller, ClientTutorialState clientTutorialState, TutorialStartPrefabController startController, TutorialArrowPrefabController arrowController, TutorialBalloonPrefabController balloonController, TutorialFramePrefabController frameController, GameObject tutorialArrowPrefab, IObservable<Unit> click)
            : base(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab,click)
        {
        }

        internal override void Navigate()
        {
            // Take(1) keeps only the first of skip or tap, so the party prompt text appears only
            // for a tap. Unlike the mode-select guide, the arrow is hidden between the two replay
            // waits rather than after both.
            Observable.Merge<Unit>(new[]
            {
                // スキップ
                BalloonController.OnSkipTutorialObservableAsObservable,
                // タップしたらボイス流したら次へボタンを表示、それ以外はチュートリアル終了
                this.Click.Do(a => BalloonController.SetRaidBalloonText(Voice.出撃させたいパーティをフリックで選択しスタートボタンをタップしましょう))
            })
            .Take(1)
            .Delay(SkipDelay)
            .Finally(BalloonController.OnSkipTutorialObservable.OnNext)
            .Do(_ => BalloonController.OnNextToVoice())
            .SelectMany(BalloonController.OnNextToReplayObservableAsObservable)
            .Do(__ =>
            {
                //矢印を非表示にする
                ArrowController.gameObject.SetActive(false);
            })
            .SelectMany(BalloonController.OnNextReplayObservableAsObservable)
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
