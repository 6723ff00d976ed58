/*
 * Closes the fusion part of the tutorial. Three balloon lines, each followed by OnNextToVoice,
 * come first. A last step then makes the fusion screen's main canvas group interactable again and
 * moves the tutorial to 強化合成トップからパーティトップへ.
 */
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using System;
using UniRx;
using UnityEngine;

namespace Tutorial.Navigator
{
    class FusionTopToPartySubMenuTutorialNavigator : TutorialNavigator
    {
        public FusionTopToPartySubMenuTutorialNavigator(MonoBehaviour caller, ClientTutorialState clientTutorialState, TutorialStartPrefabController startController, TutorialArrowPrefabController arrowController, TutorialBalloonPrefabController balloonController, TutorialFramePrefabController frameController, GameObject tutorialArrowPrefab, IObservable<Unit> click) : base(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click)
        {
        }
        internal override void Navigate()
        {
            var uiPartyFusionManager = SingletonMonoBehaviour<UIPartyFusionManager>.Instance;
            Caller.AddRxComponent(a =>
            {
                BalloonController.SetBalloonText(Voice.キャラクターステータスの強化が完了しました);
            },
            a =>
            {
                BalloonController.OnNextToVoice();
            },
            a =>
            {
                BalloonController.SetBalloonText(Voice.最後に先ほどガチャで入手したキャラクターをパーティに設定してみましょう);
            },
            a =>
            {
                BalloonController.OnNextToVoice();
            }, a =>
            {
                BalloonController.SetBalloonText(Voice.フッターメニューのパーティボタンをタップしてください);
            },
            a =>
            {
                BalloonController.OnNextToVoice();
            }, __ =>
            {
                // The earlier fusion navigators set MainCanvasCanvasGroup.interactable to false.
                // It is restored here before navigating so the fusion screen accepts input again.
                uiPartyFusionManager.MainCanvasCanvasGroup.interactable = true;
                NavigateTo(ClientTutorialState.強化合成トップからパーティトップへ);
            }
            );
        }
    }
}
