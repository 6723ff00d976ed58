/*
 * Shows two balloon lines on the gacha result screen, each followed by OnNextToVoice. It ends by
 * hiding the balloon and calling SwitchEventSystem(true), and never calls NavigateTo or touches
 * the arrow.
 */
using System;
using Assets.Scripts.Core;
using Assets.Scripts.EnumValues;
using UniRx;
using UnityEngine;
using Assets.Scripts.Extensions;

namespace Tutorial.Navigator
{
    class GachaResultToHomeTutorialNavigator : TutorialNavigator
    {
        public GachaResultToHomeTutorialNavigator(MonoBehaviour caller, ClientTutorialState clientTutorialState, TutorialStartPrefabController startController, TutorialArrowPrefabController arrowController, TutorialBalloonPrefabController balloonController, TutorialFramePrefabController frameController, GameObject tutorialArrowPrefab, IObservable<Unit> click) : base(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click)
        {
        }


        internal override void Navigate()
        {

            Caller.AddRxComponent(a =>
            {
                BalloonController.SetBalloonText(Voice.おめでとうございます新しいキャラクターを入手しました);
            },
            a =>
            {
                BalloonController.OnNextToVoice();
            },
            a =>
            {
                BalloonController.SetBalloonText(Voice.画面をタップしてください);
            }, a =>
            {
                BalloonController.OnNextToVoice();
            }, a =>
            {
                // The balloon is hidden before SwitchEventSystem(true), the same order used in the
                // final steps of the other navigators here.
                BalloonController.gameObject.SetActive(false);
                SwitchEventSystem(true);
            }
            );
        }
    }
}
