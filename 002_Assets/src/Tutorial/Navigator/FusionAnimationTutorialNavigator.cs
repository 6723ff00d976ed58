/*
 * For the fusion animation step, hides the tutorial balloon and makes the main canvas group of
 * UIPartyFusionManager non-interactable. It subscribes to nothing, so nothing in this class
 * reverses either change.
 */
using System;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using UnityEngine;

namespace Tutorial.Navigator {
    /// <summary>チュートリアルのナビゲーター</summary>
    class FusionAnimationTutorialNavigator : TutorialNavigator {
        public FusionAnimationTutorialNavigator(MonoBehaviour caller, ClientTutorialState clientTutorialState, TutorialStartPrefabController startController, TutorialArrowPrefabController arrowController, TutorialBalloonPrefabController balloonController, TutorialFramePrefabController frameController, GameObject tutorialArrowPrefab, IObservable<UniRx.Unit> click) : base(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click) {
        }

        internal override void Navigate() {
            var fusionManager = SingletonMonoBehaviour<UIPartyFusionManager>.Instance;
            BalloonController.gameObject.SetActive(false);
            // Setting interactable to false disables input on the Selectables under this canvas
            // group.
            fusionManager.MainCanvasCanvasGroup.interactable = false;
        }
    }
}
