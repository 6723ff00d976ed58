/*
 * Shows one voice line in the balloon, steps it with OnNextToVoice, then hides the arrow. The
 * three actions are passed in order to AddRxComponent on the caller.
 */
using System;
using UnityEngine;
using Assets.Scripts.Core;
using Assets.Scripts.EnumValues;
using UniRx;
using Assets.Scripts.Extensions;

namespace Tutorial.Navigator
{
	/// <summary>
	/// Tutorial step that asks for the member OK button to finish party editing.
	/// </summary>
	class MemberSaveToPartyTopTutorialNavigator : TutorialNavigator
	{
		public MemberSaveToPartyTopTutorialNavigator(MonoBehaviour caller, ClientTutorialState clientTutorialState, TutorialStartPrefabController startController, TutorialArrowPrefabController arrowController, TutorialBalloonPrefabController balloonController, TutorialFramePrefabController frameController, GameObject tutorialArrowPrefab, IObservable<Unit> click) : base(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click)
		{
		}

		internal override void Navigate()
		{
			Caller.AddRxComponent(
				a =>
				{
					BalloonController.SetBalloonText(Voice.セーブボタンをタップするとパーティ編成が完了します);
				},
				a =>
				{
					BalloonController.OnNextToVoice();
				},
				__ =>
				{
					// No NavigateTo call follows, unlike the steps that hand off the tutorial
					// state directly. This method ends with the arrow hidden and the state
					// unchanged.
					ArrowController.gameObject.SetActive(false);
				}
			);
		}
	}
}
