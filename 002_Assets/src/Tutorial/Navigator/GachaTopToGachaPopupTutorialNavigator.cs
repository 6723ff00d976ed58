/*
 * Leads the player from the gacha top screen toward the purchase popup. Two balloon lines run,
 * each followed by OnNextToVoice. The last step then hides the shared arrow and moves the tutorial
 * to ダイヤガチャ購入ポップアップ.
 */
using Assets.Scripts.Core;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using System;
using UniRx;
using UnityEngine;

namespace Tutorial.Navigator
{
    class GachaTopToGachaPopupTutorialNavigator : TutorialNavigator
    {
        public GachaTopToGachaPopupTutorialNavigator(MonoBehaviour caller, ClientTutorialState clientTutorialState, TutorialStartPrefabController startController, TutorialArrowPrefabController arrowController, TutorialBalloonPrefabController balloonController, TutorialFramePrefabController frameController, GameObject tutorialArrowPrefab, IObservable<Unit> click) : base(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click)
        {
        }


        internal override void Navigate()
        {
            var uiGachaManager = UIGachaManager.Instance;
            Caller.AddRxComponent(a =>
            {
                BalloonController.SetBalloonText(Voice.ダイヤを消費してガチャを引きます);
            },
            a =>
            {
                BalloonController.OnNextToVoice();
            }, a =>
            {
                BalloonController.SetBalloonText(Voice.ガチャるボタンをタップしてください);
            },
            a =>
            {
                BalloonController.OnNextToVoice();
            },
            __ =>
            {
                // The arrow is hidden before NavigateTo, so it is already gone when the popup
                // state begins.
                ArrowController.gameObject.SetActive(false);
                NavigateTo(ClientTutorialState.ダイヤガチャ購入ポップアップ);
            });
        }
    }
}
