/*
 * Starts the fusion part of the tutorial from the home screen. Two balloon lines run, each
 * followed by OnNextToVoice. The last step then moves the tutorial to ホームから強化合成へ and touches no
 * arrow or canvas.
 */
using System;
using Assets.Scripts.Core;
using Assets.Scripts.EnumValues;
using UniRx;
using UnityEngine;
using Assets.Scripts.Extensions;
using Assets.Scripts.Components.Common;

namespace Tutorial.Navigator
{
    class HomeToFusionSubMenuTutorialNavigator : TutorialNavigator
    {
        public HomeToFusionSubMenuTutorialNavigator(MonoBehaviour caller, ClientTutorialState clientTutorialState, TutorialStartPrefabController startController, TutorialArrowPrefabController arrowController, TutorialBalloonPrefabController balloonController, TutorialFramePrefabController frameController, GameObject tutorialArrowPrefab, IObservable<Unit> click) : base(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click)
        {
        }


        internal override void Navigate()
        {
            var uiHomeManager = SingletonMonoBehaviour<UIHomeManager>.Instance;
            Caller.AddRxComponent(lv =>
            {
                BalloonController.SetBalloonText(Voice.次はキャラクターステータスを強化してみましょう);
            },
            a =>
            {
                BalloonController.OnNextToVoice();
            },
            a =>
            {
                BalloonController.SetBalloonText(Voice.フッターメニューにあるパーティボタンをタップしてください);
            }, a =>
            {
                BalloonController.OnNextToVoice();
            }, __ =>
            {
                // Navigation happens only in the final step, after both balloon lines and their
                // OnNextToVoice steps have been handed to AddRxComponent ahead of it.
                NavigateTo(ClientTutorialState.ホームから強化合成へ);
            });
        }
    }
}
