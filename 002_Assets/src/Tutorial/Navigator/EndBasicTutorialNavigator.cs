/*
 * The closing dialogue of the basic tutorial. A balloon click sets the first closing voice line,
 * three VoiceStartSubject handlers set the next three lines, and each VoiceEndSubject handler
 * calls OnNextToVoice. The handlers are registered in the same order as the lines. After the final
 * delay, the balloon is hidden and interactivity is restored to the tutorial canvas groups, the
 * event system and the TutorialStateManager.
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
    class EndBasicTutorialNavigator : TutorialNavigator {
        public EndBasicTutorialNavigator(MonoBehaviour caller, ClientTutorialState clientTutorialState, TutorialStartPrefabController startController, TutorialArrowPrefabController arrowController, TutorialBalloonPrefabController balloonController, TutorialFramePrefabController frameController, GameObject tutorialArrowPrefab, IObservable<Unit> click) : base(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click) {
        }

        internal override void Navigate() {
            // Clicking the balloon shows the first closing line.
            BalloonController.ClickActionSubject
                .Subscribe(_ => {
                    BalloonController.SetTutorialEndBalloonText(Voice.基本のチュートリアルはここまでですお疲れ様でした);
                })
                .AddTo(Caller);

            // Four identical VoiceEndSubject handlers are registered, one after each line's text
            // handler, and each of them calls OnNextToVoice.
            BalloonController.VoiceEndSubject
                .Subscribe(_ => {
                    BalloonController.OnNextToVoice();
                })
                .AddTo(Caller);

            BalloonController.VoiceStartSubject
                .Subscribe(_ => {
                    BalloonController.SetTutorialEndBalloonText(Voice.当面はクエストを進めキャラクターを強化していきましょう);
                })
                .AddTo(Caller);

            BalloonController.VoiceEndSubject
                .Subscribe(_ => {
                    BalloonController.OnNextToVoice();
                })
                .AddTo(Caller);

            BalloonController.VoiceStartSubject
                .Subscribe(_ => {
                    BalloonController.SetTutorialEndBalloonText(Voice.余裕が出てきたら様々なメリットがあるチーム機能のご利用をお勧めします);
                })
                .AddTo(Caller);

            BalloonController.VoiceEndSubject
                .Subscribe(_ => {
                    BalloonController.OnNextToVoice();
                })
                .AddTo(Caller);

            BalloonController.VoiceStartSubject
                .Subscribe(_ => {
                    BalloonController.SetTutorialEndBalloonText(Voice.わからない事がありましたらヘルプページをご確認ください);
                })
                .AddTo(Caller);

            BalloonController.VoiceEndSubject
                .Subscribe(_ => {
                    BalloonController.OnNextToVoice();
                })
                .AddTo(Caller);

            // This runs after the end-of-voice delay. It hides the balloon first, then applies
            // canvas interactivity for the current TutorialState, turns the event system back on,
            // and makes the TutorialStateManager's canvas groups interactable.
            BalloonController.VoicedEndDelaySubject
                .Subscribe(_ => {
                    BalloonController.gameObject.SetActive(false);
                    SwitchCanvasGroupInteractable(TutorialState);
                    SwitchEventSystem(true);
                    SingletonMonoBehaviour<TutorialStateManager>.Instance.SwitchCanvasGroupInteractable(true);
                })
                .AddTo(Caller);
        }
    }
}
