/*
 * Shows two quest balloon voice lines with OnNextToVoice after each. In the last action it hides
 * the arrow and selects a deck on the QuestSelectManager singleton. The actions go in order to
 * AddRxComponent on the caller.
 */
using System;
using UnityEngine;
using Assets.Scripts.Core;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Components.Common;
using UniRx;
using Assets.Scripts.Extensions;

namespace Tutorial.Navigator
{
	class QuestPartySelectTutorialNavigator : TutorialNavigator
	{
		public QuestPartySelectTutorialNavigator(MonoBehaviour caller, ClientTutorialState clientTutorialState, TutorialStartPrefabController startController, TutorialArrowPrefabController arrowController, TutorialBalloonPrefabController balloonController, TutorialFramePrefabController frameController, GameObject tutorialArrowPrefab, IObservable<Unit> click) : base(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click)
		{
		}

		internal override void Navigate()
		{
			Caller.AddRxComponent(
				a =>
				{
					BalloonController.SetQuestBalloonText(Voice.これでクエストに行く準備が整いました);
				},
				a =>
				{
					BalloonController.OnNextToVoice();
				},
				a =>
				{
					BalloonController.SetQuestBalloonText(Voice.スタートボタンをタップしてバトルに向かいましょう);
				},
				a =>
				{
					BalloonController.OnNextToVoice();
				},
				__ =>
				{
					ArrowController.gameObject.SetActive(false);
					// The deck is selected from code, with the literal 1 and
					// QuestSelectManager.MultiJoinType.なし, after the arrow has been hidden in the
					// same action.
					SingletonMonoBehaviour<QuestSelectManager>.Instance.OnSelectDeck(1, QuestSelectManager.MultiJoinType.なし);
				}
			);
		}
	}
}
