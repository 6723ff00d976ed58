/*
 * Shows one quest-style balloon line and steps it with OnNextToVoice. It then hides the balloon
 * and calls SwitchEventSystem(true). The actions run through AddRxComponent on the caller in that
 * order.
 */
using System;
using UnityEngine;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Core;
using UniRx;
using Assets.Scripts.Extensions;

namespace Tutorial.Navigator
{
	class QuestAreaSelectTutorialNavigator : TutorialNavigator
	{
		public QuestAreaSelectTutorialNavigator(MonoBehaviour caller, ClientTutorialState clientTutorialState, TutorialStartPrefabController startController, TutorialArrowPrefabController arrowController, TutorialBalloonPrefabController balloonController, TutorialFramePrefabController frameController, GameObject tutorialArrowPrefab, IObservable<Unit> click) : base(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click)
		{
		}

		internal override void Navigate()
		{
			Caller.AddRxComponent(
				a =>
				{
					BalloonController.SetQuestBalloonText(Voice.最後にエリアを選択します);
				},
				a =>
				{
					BalloonController.OnNextToVoice();
				},
				a =>
				{
					BalloonController.gameObject.SetActive(false);
					// The balloon is switched off before SwitchEventSystem(true). The arrow is not
					// touched, unlike the steps that end by hiding it.
					SwitchEventSystem(true);
				}
			);
		}
	}
}
