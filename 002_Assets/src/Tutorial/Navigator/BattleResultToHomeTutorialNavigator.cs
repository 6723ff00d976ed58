/*
 * A tutorial step in which a balloon click sets the tutorial status to Gacha and fades in the
 * start panel. A later panel click fades that panel out, deactivates it and loads HomeScene, while
 * a click on the next balloon turns the event system back on. AddTo ties every subscription to the
 * lifetime of Caller.
 */
using System;
using System.Collections;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using UniRx;
using UnityEngine;

namespace Tutorial.Navigator {
    /// <summary>チュートリアルのナビゲーター</summary>
    class BattleResultToHomeTutorialNavigator : TutorialNavigator {
        public BattleResultToHomeTutorialNavigator(MonoBehaviour caller, ClientTutorialState clientTutorialState, TutorialStartPrefabController startController, TutorialArrowPrefabController arrowController, TutorialBalloonPrefabController balloonController, TutorialFramePrefabController frameController, GameObject tutorialArrowPrefab, IObservable<Unit> click) : base(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click) {
        }

        internal override void Navigate() {
            BalloonController.SetClickAction(data => {
                // Moves the balloon back to its parent's origin before the start panel is shown.
                BalloonController.CurrenTransform.localPosition = Vector3.zero;
                // Advances the tutorial user's status to Gacha as soon as the balloon is clicked,
                // before the panel fades in.
                SingletonMonoBehaviour<GlobalObject>.Instance.TutorialUser.TutorialStatus = Burst.Shared.Common.AppCode.TutorialState.Gacha;
                StartController.gameObject.SetActive(true);
                // The fade-in runs as a coroutine on Caller, the MonoBehaviour passed to the
                // constructor.
                Caller.StartCoroutine(GlobalNavigatorController.ShowCanvasCoroutine(StartController.CurrentCanvasGroup));
            })
            .AddTo(Caller);

            NextBalloonClickSubject
                .Subscribe(_ => { SwitchEventSystem(true); })
                .AddTo(Caller);

            NextPanelClickSubject
                .Subscribe(_ => {
                    // The three coroutines run in order, so the panel is deactivated only after
                    // its fade-out ends, and HomeScene is loaded last.
                    Caller.StartCoroutineContinue(new IEnumerator[] {
                        GlobalNavigatorController.HideCanvasCoroutine(StartController.CurrentCanvasGroup),
                        Caller.ConvertToCoroutine(() => { StartController.gameObject.SetActive(false); }, null, null),
                        Caller.ConvertToCoroutine(() => {
                            SingletonMonoBehaviour<GlobalNavigatorController>.Instance
                                .LoadScene("HomeScene", 0);
                        }, null, null)
                        }, null);
                })
                .AddTo(Caller);
        }
    }
}
