/*
 * Shows one quest balloon line and steps it with OnNextToVoice. It then hides the balloon and
 * calls SwitchEventSystem(true). All three actions are passed in that order to AddRxComponent on
 * the caller.
 */
using System;
using UnityEngine;
using Assets.Scripts.Core;
using Assets.Scripts.EnumValues;
using UniRx;
using Assets.Scripts.Extensions;

namespace Tutorial.Navigator
{
	class QuestStageSelectTutorialNavigator : TutorialNavigator
	{
		public QuestStageSelectTutorialNavigator(MonoBehaviour caller, ClientTutorialState clientTutorialState, TutorialStartPrefabController startController, TutorialArrowPrefabController arrowController, TutorialBalloonPrefabController balloonController, TutorialFramePrefabController frameController, GameObject tutorialArrowPrefab, IObservable<Unit> click) : base(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click)
		{
		}

		internal override void Navigate()
		{
			Caller.AddRxComponent(
				a =>
				{
					BalloonController.SetQuestBalloonText(Voice.続いてステージを選択します);
				},
				a =>
				{
					BalloonController.OnNextToVoice();
				},
				a =>
				{
					BalloonController.gameObject.SetActive(false);
					// This is the same closing pair as the area and helper select steps, with the
					// balloon switched off first and then SwitchEventSystem(true). No NavigateTo
					// is called.
					SwitchEventSystem(true);
				}
			);
		}
	}
}
