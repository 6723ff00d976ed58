/*
 * Shows a single quest balloon voice line and advances it with OnNextToVoice. It then hides the
 * balloon and calls SwitchEventSystem(true). The three actions are given in order to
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
	class QuestResultTutorialNavigator : TutorialNavigator
	{
		public QuestResultTutorialNavigator(MonoBehaviour caller, ClientTutorialState clientTutorialState, TutorialStartPrefabController startController, TutorialArrowPrefabController arrowController, TutorialBalloonPrefabController balloonController, TutorialFramePrefabController frameController, GameObject tutorialArrowPrefab, IObservable<Unit> click) : base(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click)
		{
		}

		internal override void Navigate()
		{
			Caller.AddRxComponent(
				a =>
				{
					BalloonController.SetQuestBalloonText(Voice.クエストを進めていくと多人数協力型コンテンツであるレイドバトルが開放);
				},
				a =>
				{
					BalloonController.OnNextToVoice();
				},
				a =>
				{
					BalloonController.gameObject.SetActive(false);
					// No arrow or tutorial state change is involved. The step finishes once the
					// balloon is hidden and the event system switched.
					SwitchEventSystem(true);
				}
			);
		}
	}
}
