/*
 * Runs the raid mode-selection guide. After the first tap or skip and a one-second delay, it
 * advances the voice and waits for the balloon's release event. It then sets three more prompts in
 * a row and waits for the replay event, followed by a second replay event. Only then does it hide
 * the arrow and balloon and re-enable the event system.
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
    /// レイドモード選択案内
    /// </summary>
    internal class RaidModeSelectTutorialNavigator : TutorialNavigator
    {
        public RaidModeSelectTutorialNavigator(MonoBehaviour caller, ClientTutorialState clientTutorialState, TutorialStartPrefabController startController, TutorialArrowPrefabController arrowController, TutorialBalloonPrefabController balloonController, TutorialFramePrefabController frameController, GameObject tutorialArrowPrefab, IObservable<Unit> click)
            : base(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab,click)
        {
        }

        internal override void Navigate()
        {
            // The first of skip or tap wins through Take(1), and only a tap changes the balloon
            // text. After the release event, the text and voice Do steps all run back to back on
            // that one event with no wait between them. The next pause comes when the replay event
            // is awaited.
            Observable.Merge<Unit>(new[]
            {
                // スキップ
                BalloonController.OnSkipTutorialObservableAsObservable,
                // タップしたらボイス流したら次へボタンを表示、それ以外はチュートリアル終了
                this.Click.Do(a => BalloonController.SetRaidBalloonText(Voice.レイドバトルは最大10人のプレイヤーパーティと協力して))
            })
            .Take(1)
            .Delay(SkipDelay)
            .Finally(BalloonController.OnSkipTutorialObservable.OnNext)
            .Do(_ => BalloonController.OnNextToVoice())
            .Do(_ => BalloonController.SetRaidBalloonText(Voice.通常クエストのステージを進んでいくと順次解放されていきます))
            .SelectMany(BalloonController.OnNextToReleaseObservableAsObservable)
            .Do(_ => BalloonController.OnNextToVoice())
            .Do(_ => BalloonController.SetRaidBalloonText(Voice.それでは参加方式を選択しましょう))
            .Do(_ => BalloonController.OnNextToVoice())
            .Do(_ => BalloonController.SetRaidBalloonText(Voice.ホストボタンをタップしてください))
            .Do(_ => BalloonController.OnNextToVoice())
            .SelectMany(BalloonController.OnNextToReplayObservableAsObservable)
            .SelectMany(BalloonController.OnNextReplayObservableAsObservable)
            .Do(__ =>
            {
                //矢印を非表示にする
                ArrowController.gameObject.SetActive(false);
            })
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
