/*
 * Runs three raid balloon voice lines through SetRaidBalloonText, each followed by OnNextToVoice.
 * It then hides the balloon and calls SwitchEventSystem(true). The seven actions are handed in
 * order to AddRxComponent on the caller, and no tutorial state change is made here.
 */
using System;
using UnityEngine;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Core;
using UniRx;
using Assets.Scripts.Extensions;

namespace Tutorial.Navigator
{
	class RaidExchangeTopTutorialNavigator : TutorialNavigator
	{
		public RaidExchangeTopTutorialNavigator(MonoBehaviour caller, ClientTutorialState clientTutorialState, TutorialStartPrefabController startController, TutorialArrowPrefabController arrowController, TutorialBalloonPrefabController balloonController, TutorialFramePrefabController frameController, GameObject tutorialArrowPrefab, IObservable<Unit> click) : base(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click)
		{
		}

		internal override void Navigate()
		{
			Caller.AddRxComponent(
				a =>
				{
					BalloonController.SetRaidBalloonText(Voice.トークンアイテムには週に獲得出来る数と所持していられる総数に制限があります);
				},
				a =>
				{
					BalloonController.OnNextToVoice();
				},
				a =>
				{
					BalloonController.SetRaidBalloonText(Voice.週の獲得制限に関しては毎週月曜日の正午にリセットされます);
				},
				a =>
				{
					BalloonController.OnNextToVoice();
				},
				a =>
				{
					BalloonController.SetRaidBalloonText(Voice.カテゴリーをタップして報酬を確認してみましょう);
				},
				a =>
				{
					BalloonController.OnNextToVoice();
				},
				a =>
				{
					// Unlike the party steps, this one ends by hiding the balloon rather than the
					// arrow, and it does so before SwitchEventSystem(true).
					BalloonController.gameObject.SetActive(false);
					SwitchEventSystem(true);
				}
			);
		}
	}
}
