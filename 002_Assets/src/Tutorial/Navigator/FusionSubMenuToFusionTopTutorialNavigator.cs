/*
 * Plays one balloon line, then OnNextToVoice, then a last step that enables the footer party
 * button on GlobalNavigatorSubMenuManager and hides the shared arrow. This navigator makes no
 * NavigateTo call, so it leaves the tutorial state unchanged.
 */
using System;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.EnumValues;
using UniRx;
using UnityEngine;
using Assets.Scripts.Extensions;

namespace Tutorial.Navigator
{
    class FusionSubMenuToFusionTopTutorialNavigator : TutorialNavigator
    {
        public FusionSubMenuToFusionTopTutorialNavigator(MonoBehaviour caller, ClientTutorialState clientTutorialState, TutorialStartPrefabController startController, TutorialArrowPrefabController arrowController, TutorialBalloonPrefabController balloonController, TutorialFramePrefabController frameController, GameObject tutorialArrowPrefab, IObservable<Unit> click) : base(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click)
        {
        }

        internal override void Navigate()
        {
            Caller.AddRxComponent(a =>
            {
                BalloonController.SetBalloonText(Voice.強化合成ボタンをタップしてください);
            },
            a =>
            {
                BalloonController.OnNextToVoice();
            }, __ =>
            {
                // The footer button is switched on only in the last step, which ties its use to
                // the end of this sequence rather than to the balloon line.
                SingletonMonoBehaviour<GlobalNavigatorSubMenuManager>.Instance.FooterPartyButton.enabled = true;
                ArrowController.gameObject.SetActive(false);
            });
        }
    }
}
