/*
 * Presents two balloon voice lines, each paired with OnNextToVoice, then hides the arrow as its
 * last action. All five actions go in order to AddRxComponent on the caller, and no NavigateTo
 * call is made.
 */
using Tutorial;
using System;
using UnityEngine;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Core;
using UniRx;
using Assets.Scripts.Extensions;

namespace Tutorial.Navigator
{
	class PartyTopToMemberChangeTutorialNavigator : TutorialNavigator
	{
		public PartyTopToMemberChangeTutorialNavigator(MonoBehaviour caller, ClientTutorialState clientTutorialState, TutorialStartPrefabController startController, TutorialArrowPrefabController arrowController, TutorialBalloonPrefabController balloonController, TutorialFramePrefabController frameController, GameObject tutorialArrowPrefab, IObservable<Unit> click) : base(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click)
		{
		}

		internal override void Navigate()
		{
			Caller.AddRxComponent(
				a =>
				{
					BalloonController.SetBalloonText(Voice.こちらの画面ではキャラクターの編成配置換えリーダー変更を行う事ができます);
				},
				a =>
				{
					BalloonController.OnNextToVoice();
				},
				a =>
				{
					BalloonController.SetBalloonText(Voice.それでは編成ボタンをタップしてください);
				},
				a =>
				{
					BalloonController.OnNextToVoice();
				},
				__ =>
				{
					// Hiding the arrow is the only closing work here. The balloon and the tutorial
					// state are left as they are.
					ArrowController.gameObject.SetActive(false);
				}
			);
		}
	}
}
