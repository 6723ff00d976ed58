/*
 * Walks through three balloon voice lines, each followed by OnNextToVoice, and ends by hiding the
 * arrow. The seven actions are passed in that order to AddRxComponent on the caller, and this
 * navigator sets no next tutorial state.
 */
using System;
using UnityEngine;
using Assets.Scripts.Core;
using Assets.Scripts.EnumValues;
using UniRx;
using Assets.Scripts.Extensions;


namespace Tutorial.Navigator
{
	class PartyTopToHomeTutorialNavigator : TutorialNavigator
	{
		public PartyTopToHomeTutorialNavigator(MonoBehaviour caller, ClientTutorialState clientTutorialState, TutorialStartPrefabController startController, TutorialArrowPrefabController arrowController, TutorialBalloonPrefabController balloonController, TutorialFramePrefabController frameController, GameObject tutorialArrowPrefab, IObservable<Unit> click) : base(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click)
		{
		}

		internal override void Navigate()
		{
			Caller.AddRxComponent(
				a =>
				{
					// Three SetBalloonText and OnNextToVoice pairs run back to back. Adding a line
					// means adding both actions, in the same order and before the final action.
					BalloonController.SetBalloonText(Voice.以上がパーティの編成方法です);
				},
				a =>
				{
					BalloonController.OnNextToVoice();
				},
				a =>
				{
					BalloonController.SetBalloonText(Voice.それではHOMEにもどりましょう);
				},
				a =>
				{
					BalloonController.OnNextToVoice();
				},
				a =>
				{
					BalloonController.SetBalloonText(Voice.フッターメニューのホームボタンをタップしてください);
				},
				a =>
				{
					BalloonController.OnNextToVoice();
				},
				__ =>
				{
					// Going home is left to the player's tap on the footer.
					ArrowController.gameObject.SetActive(false);
				}
			);
		}
	}
}
