/*
 * Plays one balloon voice line followed by OnNextToVoice. A closing action then turns the footer
 * party button back on and hides the arrow. The actions are queued in order through AddRxComponent
 * on the caller, and the tutorial state is not changed here.
 */
using Tutorial;
using System;
using UnityEngine;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Core;
using UniRx;
using Assets.Scripts.Extensions;
using Assets.Scripts.Components.Common;

namespace Tutorial.Navigator
{
	class PartySubMenuToPartyTopTutorialNavigator : TutorialNavigator
	{
		public PartySubMenuToPartyTopTutorialNavigator(MonoBehaviour caller, ClientTutorialState clientTutorialState, TutorialStartPrefabController startController, TutorialArrowPrefabController arrowController, TutorialBalloonPrefabController balloonController, TutorialFramePrefabController frameController, GameObject tutorialArrowPrefab, IObservable<Unit> click) : base(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click)
		{
		}

		internal override void Navigate()
		{
			Caller.AddRxComponent(
				a =>
				{
					// This step uses the plain SetBalloonText, not the quest or raid variants used
					// by the quest-screen and raid steps.
					BalloonController.SetBalloonText(Voice.続いてパーティ編成ボタンをタップしてください);
				},
				a =>
				{
					BalloonController.OnNextToVoice();
				},
				__ =>
				{
					// Re-enables the footer button component so that the tap can actually open the party screen.
					SingletonMonoBehaviour<GlobalNavigatorSubMenuManager>.Instance.FooterPartyButton.enabled = true;
					ArrowController.gameObject.SetActive(false);
				}
			);
		}
	}
}
