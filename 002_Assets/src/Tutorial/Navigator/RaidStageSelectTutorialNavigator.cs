/*
 * Runs the raid stage-selection guide. The first tap or skip, delayed one second, advances the
 * voice and waits for the balloon's zoom-in event. Two prompts then follow back to back, and the
 * chain waits for a replay event and then a select event. Finally it hides the balloon and
 * re-enables the event system.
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
    /// レイドステージ選択案内
    /// </summary>
    internal class RaidStageSelectTutorialNavigator : TutorialNavigator
    {
        public RaidStageSelectTutorialNavigator(MonoBehaviour caller, ClientTutorialState clientTutorialState, TutorialStartPrefabController startController, TutorialArrowPrefabController arrowController, TutorialBalloonPrefabController balloonController, TutorialFramePrefabController frameController, GameObject tutorialArrowPrefab, IObservable<Unit> click)
            : base(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab,click)
        {
        }

        internal override void Navigate()
        {
            // Merge infers Unit here from its array elements. Take(1) lets only the first of skip
            // or tap pass, so the opening text appears only on a tap. The Finally action runs as
            // soon as that delayed event has passed and its source has completed, not when the
            // whole chain ends.
            Observable.Merge(new[]
            {
                // スキップ
                BalloonController.OnSkipTutorialObservableAsObservable,
                // タップしたらボイス流したら次へボタンを表示、それ以外はチュートリアル終了
                this.Click.Do(a => BalloonController.SetRaidBalloonText(Assets.Scripts.EnumValues.Voice.レイドバトルを行うには通常クエストで入手する事ができる証))
            })
            .Take(1)
            .Delay(SkipDelay)
            .Finally(BalloonController.OnSkipTutorialObservable.OnNext)
            .Do(_ => BalloonController.OnNextToVoice())
            .SelectMany(BalloonController.OnNextToZoomInObservableAsObservable)
            .Do(_ => BalloonController.SetRaidBalloonText(Assets.Scripts.EnumValues.Voice.証アイテムは属性毎に種類があります))
            .Do(_ => BalloonController.OnNextToVoice())
            .Do(_ => BalloonController.SetRaidBalloonText(Assets.Scripts.EnumValues.Voice.ステージタイトルをタップしてください))
            .Do(_ => BalloonController.OnNextToVoice())
            .SelectMany(BalloonController.OnNextToReplayObservableAsObservable)
            .SelectMany(BalloonController.OnNextSelectObservableAsObservable)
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
