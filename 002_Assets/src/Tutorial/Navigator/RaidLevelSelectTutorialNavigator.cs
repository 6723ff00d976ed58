/*
 * Runs the raid difficulty-selection guide as one Rx chain that a tap or skip starts. Each
 * SelectMany waits for a named balloon event, while the Do steps between them change the text,
 * advance the voice and move or hide the arrow. The helper-select event is awaited twice, at the
 * second wait and at the last one. Finishing hides the balloon and re-enables the event system.
 */
using System;
using Assets.Scripts.Core;
using Assets.Scripts.EnumValues;
using UniRx;
using UnityEngine;
using Assets.Scripts.Extensions;
using Assets.Scripts.Extensions.UniRx;

namespace Tutorial.Navigator
{
    /// <summary>
    /// レイド難易度選択案内
    /// </summary>
    internal class RaidLevelSelectTutorialNavigator : TutorialNavigator
    {
        public RaidLevelSelectTutorialNavigator(MonoBehaviour caller, ClientTutorialState clientTutorialState, TutorialStartPrefabController startController, TutorialArrowPrefabController arrowController, TutorialBalloonPrefabController balloonController, TutorialFramePrefabController frameController, GameObject tutorialArrowPrefab, IObservable<Unit> click)
            : base(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab,click)
        {
        }

        internal override void Navigate()
        {
            // Take(1) lets only the first of skip or tap through, and Delay holds it for
            // SkipDelay, one second, before the voice advances. A skip never runs the tap's arrow
            // and text setup.
            Observable.Merge<Unit>(new[]
            {
                // スキップ
                BalloonController.OnSkipTutorialObservableAsObservable,
                // タップしたらボイス流したら次へボタンを表示、それ以外はチュートリアル終了
                this.Click.Do(a =>
                {
                    // Places the arrow at (-380, -320) only when a tap starts the sequence; the
                    // base constructor left the arrow's game object inactive.
                    ArrowController.SetArrowCursor(new Vector2(-380f, -320f));
                    BalloonController.SetRaidBalloonText(Voice.レイドクエストを攻略すると一定数のトークンアイテムと聖戦で);
                })
            })
            .Take(1)
            .Delay(SkipDelay)
            .Finally(BalloonController.OnSkipTutorialObservable.OnNext)
            .Do(_ => BalloonController.OnNextToVoice())
            .SelectMany(BalloonController.OnNextToReward1ObservableAsObservable)
            .Do(_ => BalloonController.SetRaidBalloonText(Voice.トークンアイテムは任意のキャラクターと交換出来るアイテムです))
            .SelectMany(BalloonController.OnNextToHelperSelectObservableAsObservable)
            .Do(_ => BalloonController.OnNextToVoice())
            .SelectMany(BalloonController.OnNextToReplayObservableAsObservable)
            .Do(_ =>
            {
                // Hides the arrow once the replay event arrives, before the difficulty prompt text
                // is set.
                ArrowController.gameObject.SetActive(false);
                BalloonController.SetRaidBalloonText(Voice.難易度を選択してください);
            })
            .Do(_ => BalloonController.OnNextToVoice())
            .SelectMany(BalloonController.OnNextToSettingObservableAsObservable)
            .Do(_ => BalloonController.SetRaidBalloonText(Voice.設定ボタンにより乱入してこれるプレイヤーに制限をかける事ができます))
            .Do(_ => BalloonController.OnNextToVoice())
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
