/*
 * Guides the player to start the enhancement fusion from the confirm screen. Two balloon lines,
 * each followed by OnNextToVoice, lead into a final step. That step hides the balloon, points the
 * shared arrow at (380, -520), locks the main canvas and registers a click handler on
 * InformationExecuteButton. The handler moves the tutorial to 強化合成アニメーション only while TutorialState
 * is 強化合成確認.
 */
using System;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using UniRx;
using UnityEngine;

namespace Tutorial.Navigator
{
    class FusionConfirmTutorialNavigator : TutorialNavigator
    {
        public FusionConfirmTutorialNavigator(MonoBehaviour caller, ClientTutorialState clientTutorialState, TutorialStartPrefabController startController, TutorialArrowPrefabController arrowController, TutorialBalloonPrefabController balloonController, TutorialFramePrefabController frameController, GameObject tutorialArrowPrefab, IObservable<Unit> click) : base(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click)
        {
        }


        internal override void Navigate()
        {
            var uiPartyFusionManager = SingletonMonoBehaviour<UIPartyFusionManager>.Instance;
            Caller.AddRxComponent(lv =>
            {
                BalloonController.SetBalloonText(Voice.この内容で強化合成を開始します);
            },
            a =>
            {
                BalloonController.OnNextToVoice();
            }, a =>
            {
                BalloonController.SetBalloonText(Voice.合成開始ボタンをタップしてください);
            },
            a =>
            {
                BalloonController.OnNextToVoice();
            }, a =>
            {
                BalloonController.gameObject.SetActive(false);
                ArrowController.SetArrowCursor(new Vector2(380, -520));
                uiPartyFusionManager.MainCanvasCanvasGroup.interactable = false;
                uiPartyFusionManager.InformationExecuteButton.OnClickResistOverlapAction(() =>
                {
                    // A click while TutorialState holds any other value falls through, without
                    // hiding the arrow or calling NavigateTo.
                    if (TutorialState == ClientTutorialState.強化合成確認)
                    {
                        ArrowController.gameObject.SetActive(false);
                        NavigateTo(ClientTutorialState.強化合成アニメーション);
                    }
                }, 0.5f);
                // Runs after the handler is registered, at the end of the last step.
                SwitchEventSystem(true);
            }
            );
        }
    }
}
