/*
 * Runs a tutorial step of two balloon voice lines, each followed by OnNextToVoice. A final action
 * hides the arrow, locks the battle menu and hands off to the next tutorial state. The actions go
 * to AddRxComponent on the caller in the order written.
 */
using System;
using UnityEngine;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Core;
using UnityEngine.UI;
using UniRx;
using Assets.Scripts.Extensions;
using Assets.Scripts.Components.Common;

namespace Tutorial.Navigator
{
	class HomeToBattleMenuTutorialNavigator : TutorialNavigator
	{
		public HomeToBattleMenuTutorialNavigator(MonoBehaviour caller, ClientTutorialState clientTutorialState, TutorialStartPrefabController startController, TutorialArrowPrefabController arrowController, TutorialBalloonPrefabController balloonController, TutorialFramePrefabController frameController, GameObject tutorialArrowPrefab, IObservable<Unit> click) : base(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click)
		{
		}

		internal override void Navigate()
		{
			Caller.AddRxComponent(
				a =>
				{
					BalloonController.SetBalloonText(Voice.最後はクエストの進め方をレクチャーします);
				},
				a =>
				{
					BalloonController.OnNextToVoice();
				},
				a =>
				{
					BalloonController.SetBalloonText(Voice.バトルボタンをタップしてください);
				},
				a =>
				{
					BalloonController.OnNextToVoice();
				},
				__ =>
				{
					ArrowController.gameObject.SetActive(false);
					// The battle menu's close button is made non-interactable so the menu cannot
					// be closed while the tutorial moves on to the quest state.
					SingletonMonoBehaviour<UIHomeManager>.Instance.UIHomeBattleMenuController.CloseButton.interactable = false;
					// The state changes only after the arrow and close button are set above, so
					// both are already in place when it switches.
					NavigateTo(ClientTutorialState.バトルメニューのクエスト);
				}
			);
		}
	}
}
