using System;
using UnityEngine;
using Assets.Scripts.Core;
using Assets.Scripts.EnumValues;
using UniRx;


namespace Tutorial.Navigator
{
	/// <summary>
	/// Tutorial step that closes the party explanation and sends the player back home.
	/// </summary>
	class PartyTopToHomeTutorialNavigator : TutorialNavigator
	{
		public PartyTopToHomeTutorialNavigator(MonoBehaviour caller, ClientTutorialState clientTutorialState, TutorialStartPrefabController startController, TutorialArrowPrefabController arrowController, TutorialBalloonPrefabController balloonController, TutorialFramePrefabController frameController, GameObject tutorialArrowPrefab, IObservable<Unit> click) : base(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click)
		{
			caller.StartCoroutine(Navigate(
				() =>
				{
					// Find only sees active objects, so the party deck screen must be open when
					// this step starts.
					var uiPartyDeckManager = GameObject.Find("UIPartyDeckManager").GetComponent<UIPartyDeckManager>();
					startController.StartTutorial(uiPartyDeckManager.DeckChange.DeckChangeButton.gameObject, () =>
					{
						// This step never calls SwitchEventSystem, so it keeps whatever input
						// state the previous step left.
						NormalModeClick = () =>
						{
							BalloonController.SetBalloonText(Voice.以上がパーティの編成方法です);
						};

                        // Three lines are queued on the shared stream. Each text block is followed
                        // by a voice advance, and the handlers run in the order they are
                        // subscribed.
                        IObservable<Unit> subject = this.MouseButtonDownAsObservable.Share();
                        subject.Subscribe(a =>
                        {
                            BalloonController.SetBalloonText(Voice.以上がパーティの編成方法です);
                        });
                        subject.Subscribe(a =>
                        {
                            BalloonController.OnNextToVoice();
                        });
                        subject.Subscribe(a =>
                        {
                            BalloonController.SetBalloonText(Voice.それではHOMEにもどりましょう);
                        });
                        subject.Subscribe(a =>
                        {
                            BalloonController.OnNextToVoice();
                        });
                        subject.Subscribe(a =>
                        {
                            BalloonController.SetBalloonText(Voice.フッターメニューのホームボタンをタップしてください);
                        });
                        subject.Subscribe(a =>
                        {
                            BalloonController.OnNextToVoice();
                        });
                        // The last handler only hides the arrow. Going home is left to the
                        // player's tap on the footer.
                        subject.Subscribe(__ =>
                        {
                            ArrowController.gameObject.SetActive(false);
                        });
                    },
						new Vector3(0f, 150f, 0), true, false);
				}, ex => { clientNavigatorManager.ClearNavigator(); }
				));
		}
	}
}
