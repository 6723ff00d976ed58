using System;
using UnityEngine;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Core;
using UniRx;

namespace Tutorial.Navigator
{
	/// <summary>
	/// Tutorial step on the raid exchange screen that explains token limits and category browsing.
	/// </summary>
	class RaidExchangeTopTutorialNavigator : TutorialNavigator
	{
		public RaidExchangeTopTutorialNavigator(MonoBehaviour caller, ClientTutorialState clientTutorialState, TutorialStartPrefabController startController, TutorialArrowPrefabController arrowController, TutorialBalloonPrefabController balloonController, TutorialFramePrefabController frameController, GameObject tutorialArrowPrefab, IObservable<Unit> click) : base(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click)
		{
			caller.StartCoroutine(Navigate(
				() =>
				{
					var raidManager = clientTutorialState.RaidManager;
					var raidLineUpManager = clientTutorialState.RaidLineUpManager;
					var raidTopManager = clientTutorialState.RaidTopManager;
					startController.StartTutorial(raidTopManager.HowToReceiveObject, () =>
					{
						// Input is off while the exchange window and lineup panel are forced open
						// below.
						SwitchEventSystem(false);
						NormalModeClick = () => { BalloonController.SetRaidBalloonText(Voice.トークンアイテムには週に獲得出来る数と所持していられる総数に制限があります); };
						// The exchange window canvas and lineup panel are activated before
						// framing, because the framed object sits inside them.
						ActiveCanvas(raidManager.ExchangeWindow);
						ActiveGameObjectTrue(raidLineUpManager.LineupPanel);
						// Sets the lineup panel active directly, right after ActiveGameObjectTrue
						// has been called on the same object.
						raidLineUpManager.LineupPanel.SetActive(true);
						ActiveFrameObjectWithArrow(raidTopManager.HowToReceiveObject, raidTopManager.HowToReceiveObjectArrow);
						SwitchFrameClickReceiveObject(raidTopManager.HowToReceiveObject);

                        // Three voiced lines run in sequence. Each handler advances the voice and
                        // then sets the next text, and the handlers run in subscription order.
                        IObservable<Unit> subject = this.MouseButtonDownAsObservable.Share();
                        subject.Subscribe(a =>
                        {
                            BalloonController.SetRaidBalloonText(Voice.トークンアイテムには週に獲得出来る数と所持していられる総数に制限があります);
                        });
                        subject.Subscribe(a =>
                        {
                            BalloonController.OnNextToVoice();
                            BalloonController.SetRaidBalloonText(Voice.週の獲得制限に関しては毎週月曜日の正午にリセットされます);
                        });
                        subject.Subscribe(a =>
                        {
                            BalloonController.OnNextToVoice();
                            BalloonController.SetRaidBalloonText(Voice.カテゴリーをタップして報酬を確認してみましょう);
                        });
                        subject.Subscribe(a =>
                        {
                            BalloonController.OnNextToVoice();
                        });
                        subject.Subscribe(a =>
                        {
                            // Hides the balloon and restores input so that the categories can be
                            // tapped.
                            BalloonController.gameObject.SetActive(false);
                            SwitchEventSystem(true);
                        });
					});
				}, ex => { clientNavigatorManager.ClearNavigator(); }
				));
		}
	}
}
