/*
 * Uses the quest balloon for two voice lines, each followed by OnNextToVoice. In the final action
 * it hides the balloon and calls SwitchEventSystem(true). The five actions are handed in order to
 * AddRxComponent on the caller.
 */
using System;
using UnityEngine;
using Assets.Scripts.Core;
using Assets.Scripts.EnumValues;
using UniRx;
using Assets.Scripts.Extensions;

namespace Tutorial.Navigator
{
	class QuestHelperSelectTutorialNavigator : TutorialNavigator
	{
		public QuestHelperSelectTutorialNavigator(MonoBehaviour caller, ClientTutorialState clientTutorialState, TutorialStartPrefabController startController, TutorialArrowPrefabController arrowController, TutorialBalloonPrefabController balloonController, TutorialFramePrefabController frameController, GameObject tutorialArrowPrefab, IObservable<Unit> click) : base(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click)
		{
		}

		internal override void Navigate()
		{
			Caller.AddRxComponent(
				a =>
				{
					BalloonController.SetQuestBalloonText(Voice.クエストに参加させることができるのは4体までですが5体目をフレンドや);
				},
				a =>
				{
					BalloonController.OnNextToVoice();
				},
				a =>
				{
					BalloonController.SetQuestBalloonText(Voice.好きなキャラクターをタップしてください);
				},
				a =>
				{
					BalloonController.OnNextToVoice();
				},
				a =>
				{
					// The balloon is hidden first, so it is already gone when
					// SwitchEventSystem(true) runs. No NavigateTo follows, and the tutorial state
					// stays as it is.
					BalloonController.gameObject.SetActive(false);
					SwitchEventSystem(true);
				}
			);
		}
	}
}
