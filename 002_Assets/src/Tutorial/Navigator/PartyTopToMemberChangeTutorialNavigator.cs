using Benchmark;
using Elements;
using Elements.RealTime;
using Tutorial;
using System;
using UnityEngine;
using Assets.Scripts.DataModel;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Core;
using UniRx;

namespace Tutorial.Navigator
{
	/// <summary>
	/// Tutorial step that explains the deck screen and points at the edit button.
	/// </summary>
	class PartyTopToMemberChangeTutorialNavigator : TutorialNavigator
	{
		public PartyTopToMemberChangeTutorialNavigator(MonoBehaviour caller, ClientTutorialState clientTutorialState, TutorialStartPrefabController startController, TutorialArrowPrefabController arrowController, TutorialBalloonPrefabController balloonController, TutorialFramePrefabController frameController, GameObject tutorialArrowPrefab, IObservable<Unit> click) : base(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click)
		{
			caller.StartCoroutine(Navigate(
				() =>
				{
					// Requires the party deck screen to be active, because Find skips inactive
					// objects.
					var uiPartyDeckManager = GameObject.Find("UIPartyDeckManager").GetComponent<UIPartyDeckManager>();
					startController.StartTutorial(uiPartyDeckManager.DeckChange.DeckChange2Btn.gameObject, () =>
					{
						// Input is not switched off here, so the screen stays interactive while
						// the balloon is shown.
						NormalModeClick = () =>
						{
							BalloonController.SetBalloonText(Voice.こちらの画面ではキャラクターの編成配置換えリーダー変更を行う事ができます);
						};
                        // The shared stream feeds every subscriber. The explanation comes first
                        // and the tap prompt second, and changing the subscription order would
                        // swap them.
                        IObservable<Unit> subject = this.MouseButtonDownAsObservable.Share();
                        subject.Subscribe(a =>
                        {
                            BalloonController.SetBalloonText(Voice.こちらの画面ではキャラクターの編成配置換えリーダー変更を行う事ができます);
                        });
                        subject.Subscribe(a =>
                        {
                            BalloonController.OnNextToVoice();
                        });
                        subject.Subscribe(a =>
                        {
                            BalloonController.SetBalloonText(Voice.それでは編成ボタンをタップしてください);
                        });
                        subject.Subscribe(a =>
                        {
                            BalloonController.OnNextToVoice();
                        });
                        // Only the arrow is hidden; the next step is driven by the edit button
                        // itself.
                        subject.Subscribe(__ =>
                        {
                            ArrowController.gameObject.SetActive(false);
                        });
					});
				}, ex => { clientNavigatorManager.ClearNavigator(); }
				));
		}
	}
}
