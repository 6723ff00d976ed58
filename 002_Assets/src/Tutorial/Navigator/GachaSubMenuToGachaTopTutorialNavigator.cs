/*
 * Plays one balloon line, then OnNextToVoice, then a last step that enables the footer gacha
 * button on GlobalNavigatorSubMenuManager and hides the shared arrow. The tutorial state is not
 * changed here.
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
    class GachaSubMenuToGachaTopTutorialNavigator : TutorialNavigator
    {
        public GachaSubMenuToGachaTopTutorialNavigator(MonoBehaviour caller, ClientTutorialState clientTutorialState, TutorialStartPrefabController startController, TutorialArrowPrefabController arrowController, TutorialBalloonPrefabController balloonController, TutorialFramePrefabController frameController, GameObject tutorialArrowPrefab, IObservable<Unit> click) : base(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click)
        {
        }

        internal override void Navigate()
        {
            Caller.AddRxComponent(a =>
            {
                BalloonController.SetBalloonText(Voice.続いてダイヤガチャボタンをタップしてください);
            },
            a =>
            {
                BalloonController.OnNextToVoice();
            }, __ =>
            {
                // The footer gacha button is enabled only after the balloon line and OnNextToVoice
                // have run, in the same way the fusion sub-menu step enables the party button.
                SingletonMonoBehaviour<GlobalNavigatorSubMenuManager>.Instance.FooterGachaButton.enabled = true;
                ArrowController.gameObject.SetActive(false);
            });
        }
    }
}
