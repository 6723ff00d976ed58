/*
 * Has no balloon lines or arrows; Navigate only calls SwitchEventSystem(true) for the
 * popup-to-result step.
 */
using System;
using Assets.Scripts.Core;
using UniRx;
using UnityEngine;

namespace Tutorial.Navigator
{
    class GachaPopupToGachaResultTutorialNavigator : TutorialNavigator
    {
        public GachaPopupToGachaResultTutorialNavigator(MonoBehaviour caller, ClientTutorialState clientTutorialState, TutorialStartPrefabController startController, TutorialArrowPrefabController arrowController, TutorialBalloonPrefabController balloonController, TutorialFramePrefabController frameController, GameObject tutorialArrowPrefab, IObservable<Unit> click) : base(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click)
        {
        }


        /// <summary>
        /// Runs directly, without Caller.AddRxComponent, so no steps are queued behind the call.
        /// </summary>
        internal override void Navigate()
        {
            SwitchEventSystem(true);
        }
    }
}
