/*
 * Gives two quest balloon voice lines, each followed by OnNextToVoice, and ends by hiding the
 * arrow. The actions are passed in that order to AddRxComponent on the caller. The last step
 * changes neither the balloon nor the event system, and no next state is set.
 */
using System;
using UnityEngine;
using Assets.Scripts.Core;
using Assets.Scripts.EnumValues;
using UniRx;
using Assets.Scripts.Extensions;

namespace Tutorial.Navigator
{
	class QuestModeSelectTutorialNavigator : TutorialNavigator
	{
		public QuestModeSelectTutorialNavigator(MonoBehaviour caller, ClientTutorialState clientTutorialState, TutorialStartPrefabController startController, TutorialArrowPrefabController arrowController, TutorialBalloonPrefabController balloonController, TutorialFramePrefabController frameController, GameObject tutorialArrowPrefab, IObservable<Unit> click) : base(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click)
		{
		}

		internal override void Navigate()
		{
			Caller.AddRxComponent(
				a =>
				{
					BalloonController.SetQuestBalloonText(Voice.一人で遊ぶか周りの友達と遊ぶかを選択します);
				},
				a =>
				{
					BalloonController.OnNextToVoice();
				},
				a =>
				{
					BalloonController.SetQuestBalloonText(Voice.ここではソロプレイを選択しましょう);
				},
				a =>
				{
					BalloonController.OnNextToVoice();
				},
				__ =>
				{
					// Only the arrow is hidden, and the quest balloon stays shown.
					ArrowController.gameObject.SetActive(false);
				}
			);
		}
	}
}
