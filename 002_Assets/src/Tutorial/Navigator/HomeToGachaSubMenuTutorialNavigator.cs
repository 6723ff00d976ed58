/*
 * Starts the gacha part of the tutorial from the home screen. Three balloon lines run, each
 * followed by OnNextToVoice. The last step then moves the tutorial to ホームからダイヤガチャへ. No arrow,
 * button or canvas state is changed here.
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
    class HomeToGachaSubMenuTutorialNavigator : TutorialNavigator
    {
        public HomeToGachaSubMenuTutorialNavigator(MonoBehaviour caller, ClientTutorialState clientTutorialState, TutorialStartPrefabController startController, TutorialArrowPrefabController arrowController, TutorialBalloonPrefabController balloonController, TutorialFramePrefabController frameController, GameObject tutorialArrowPrefab, IObservable<Unit> click) : base(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click)
        {
        }


        internal override void Navigate()
        {
            var uiHomeManager = SingletonMonoBehaviour<UIHomeManager>.Instance;
            Caller.AddRxComponent(a =>
            {
                BalloonController.SetBalloonText(Voice.バトルの基本チュートリアルお疲れさまでした);
            },
            a =>
            {
                BalloonController.OnNextToVoice();
            },
            a =>
            {
                BalloonController.SetBalloonText(Voice.クリア報酬として強力なキャラクターが入手出来るダイヤガチャ);
            },
            a =>
            {
                BalloonController.OnNextToVoice();
            },
            a =>
            {
                BalloonController.SetBalloonText(Voice.フッターメニューにあるガチャボタンをタップしてください);
            }, a =>
            {
                BalloonController.OnNextToVoice();
            }, __ =>
            {
                // This is the only state change in the sequence, placed after the sixth step so
                // all three balloon lines come before it.
                NavigateTo(ClientTutorialState.ホームからダイヤガチャへ);
            });
        }
    }
}
