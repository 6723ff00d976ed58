/*
 * Runs the raid type-selection guide. The first tap or skip, delayed one second, advances the
 * voice and then waits for the balloon's select event. It then hides the balloon and re-enables
 * the event system.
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
    /// レイドタイプ選択案内
    /// </summary>
    internal class RaidTypeSelectTutorialNavigator : TutorialNavigator
    {
        public RaidTypeSelectTutorialNavigator(MonoBehaviour caller, ClientTutorialState clientTutorialState, TutorialStartPrefabController startController, TutorialArrowPrefabController arrowController, TutorialBalloonPrefabController balloonController, TutorialFramePrefabController frameController, GameObject tutorialArrowPrefab, IObservable<Unit> click)
            : base(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab,click)
        {
        }

        internal override void Navigate()
        {
            // Take(1) keeps only the first of skip or tap, so the prompt text is set only on a
            // tap. The Finally action runs once that delayed event has passed and its source
            // completed, rather than at the end of the whole chain.
            Observable.Merge(new[]
            {
                // スキップ
                BalloonController.OnSkipTutorialObservableAsObservable,
                // タップしたらボイス流したら次へボタンを表示、それ以外はチュートリアル終了
                this.Click.Do(a => BalloonController.SetRaidBalloonText(Voice.クエストタイトルを選択してください))
            })
            .Take(1)
            .Delay(SkipDelay)
            .Finally(BalloonController.OnSkipTutorialObservable.OnNext)
            .Do(_ => BalloonController.OnNextToVoice())
            .SelectMany(BalloonController.OnNextToSelectObservableAsObservable)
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
