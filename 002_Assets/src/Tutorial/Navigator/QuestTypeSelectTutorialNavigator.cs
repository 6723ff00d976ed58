/*
 * Shows one quest balloon voice line, advances it with OnNextToVoice, then hides the arrow. The
 * three actions go in order to AddRxComponent on the caller, and the tutorial state is not changed
 * here.
 */
using System;
using UnityEngine;
using Assets.Scripts.Core;
using Assets.Scripts.EnumValues;
using UniRx;
using Assets.Scripts.Extensions;

namespace Tutorial.Navigator
{
	class QuestTypeSelectTutorialNavigator : TutorialNavigator
	{
		public QuestTypeSelectTutorialNavigator(MonoBehaviour caller, ClientTutorialState clientTutorialState, TutorialStartPrefabController startController, TutorialArrowPrefabController arrowController, TutorialBalloonPrefabController balloonController, TutorialFramePrefabController frameController, GameObject tutorialArrowPrefab, IObservable<Unit> click) : base(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click)
		{
		}

		internal override void Navigate()
		{
			Caller.AddRxComponent(
				a =>
				{
					BalloonController.SetQuestBalloonText(Voice.メインクエストを選択します);
				},
				a =>
				{
					BalloonController.OnNextToVoice();
				},
				__ =>
				{
					// The balloon is left visible, and only the arrow is switched off.
					ArrowController.gameObject.SetActive(false);
				}
			);
		}
	}
}
