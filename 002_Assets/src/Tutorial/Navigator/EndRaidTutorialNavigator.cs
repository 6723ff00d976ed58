/*
 * The end of the raid tutorial. A balloon click sets one voice line about trading token items for
 * a strong character, and the end of that voice calls OnNextToVoice. After the end delay, the
 * balloon is hidden, the event system is turned back on, and
 * TutorialStateManager.UpdateTutorialStatusEnd is called.
 */
using System;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.EnumValues;
using UnityEngine;
using UnityEngine.Assertions;
using UniRx;

namespace Tutorial.Navigator {
    /// <summary>チュートリアルのナビゲーター</summary>
    class EndRaidTutorialNavigator : TutorialNavigator {
        public EndRaidTutorialNavigator(MonoBehaviour caller, ClientTutorialState clientTutorialState, TutorialStartPrefabController startController, TutorialArrowPrefabController arrowController, TutorialBalloonPrefabController balloonController, TutorialFramePrefabController frameController, GameObject tutorialArrowPrefab, IObservable<Unit> click) : base(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click) {
        }

        internal override void Navigate() {
            BalloonController.ClickActionSubject
                .Subscribe(_ => {
                    BalloonController.SetRaidBalloonText(Voice.一定数のトークンアイテムと引き換えに強力なキャラクターと交換する事ができます);
                })
                .AddTo(Caller);

            BalloonController.VoiceEndSubject
                .Subscribe(_ => {
                    BalloonController.OnNextToVoice();
                })
                .AddTo(Caller);

            BalloonController.VoicedEndDelaySubject
                .Subscribe(_ => {
                    // Unlike the end of the basic tutorial, this step calls
                    // UpdateTutorialStatusEnd and does not restore canvas group interactivity
                    // itself.
                    BalloonController.gameObject.SetActive(false);
                    SwitchEventSystem(true);
                    SingletonMonoBehaviour<TutorialStateManager>.Instance.UpdateTutorialStatusEnd();
                })
                .AddTo(Caller);

        }
    }
}
