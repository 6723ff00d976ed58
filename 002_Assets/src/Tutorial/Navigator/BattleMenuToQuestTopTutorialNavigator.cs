/*
 * Drives one tutorial step. It shows a single voice line in the balloon, advances it with
 * OnNextToVoice, and then hides the arrow. All three actions are handed in order to AddRxComponent
 * on the caller, and this navigator sets no next tutorial state.
 */
using System;
using UnityEngine;
using Assets.Scripts.Core;
using Assets.Scripts.EnumValues;
using UnityEngine.UI;
using UniRx;
using Assets.Scripts.Extensions;

namespace Tutorial.Navigator
{
	class BattleMenuToQuestTopTutorialNavigator : TutorialNavigator
	{
		public BattleMenuToQuestTopTutorialNavigator(MonoBehaviour caller, ClientTutorialState clientTutorialState, TutorialStartPrefabController startController, TutorialArrowPrefabController arrowController, TutorialBalloonPrefabController balloonController, TutorialFramePrefabController frameController, GameObject tutorialArrowPrefab, IObservable<Unit> click) : base(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click)
		{
		}

		internal override void Navigate()
		{
			Caller.AddRxComponent(
				a =>
				{
					BalloonController.SetBalloonText(Voice.クエストボタンをタップしてください);
				},
				a =>
				{
					BalloonController.OnNextToVoice();
				},
				__ =>
				{
					// Only the arrow is hidden here. The balloon stays up, and no NavigateTo call
					// follows.
					ArrowController.gameObject.SetActive(false);
				}
			);
		}
	}
}
