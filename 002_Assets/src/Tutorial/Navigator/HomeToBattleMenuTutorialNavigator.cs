using System;
using UnityEngine;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Core;
using UnityEngine.UI;
using UniRx;

namespace Tutorial.Navigator
{
	/// <summary>
	/// Tutorial step that opens the quest walkthrough from the home footer battle button.
	/// </summary>
	class HomeToBattleMenuTutorialNavigator : TutorialNavigator
	{
		public HomeToBattleMenuTutorialNavigator(MonoBehaviour caller, ClientTutorialState clientTutorialState, TutorialStartPrefabController startController, TutorialArrowPrefabController arrowController, TutorialBalloonPrefabController balloonController, TutorialFramePrefabController frameController, GameObject tutorialArrowPrefab, IObservable<Unit> click) : base(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click)
		{
			caller.StartCoroutine(Navigate(
				() =>
				{
					// Looked up before the callback runs, so a missing home screen fails at once
					// into the error handler.
					var uiHomeManager = GameObject.Find("UIHomeManager").GetComponent<UIHomeManager>();
					startController.StartTutorial(GlobalNavigatorMainMenuManager.Instance.FooterBattleButton.gameObject, () =>
					{
						SwitchEventSystem(false);
						NormalModeClick = () =>
						{
							BalloonController.SetBalloonText(Voice.最後はクエストの進め方をレクチャーします);
						};
						// The remaining time dialog and message list are hidden so that they
						// cannot cover the framed footer button.
						ActiveGameObjectFalse(timeRemainDialog);
						ActiveGameObjectFalse(messageListManager);
						ActiveFrameObjectWithArrow(GlobalNavigatorMainMenuManager.Instance.FooterBattleButton.gameObject, GlobalNavigatorMainMenuManager.Instance.FooterBattleButtonArrow);
						SwitchFrameClickReceiveObject(GlobalNavigatorMainMenuManager.Instance.FooterBattleButton.gameObject);

                        // Two voiced lines are queued on the shared stream, ahead of the hand-off
                        // block.
                        IObservable<Unit> subject = this.MouseButtonDownAsObservable.Share();
                        subject.Subscribe(a =>
                        {
                            BalloonController.SetBalloonText(Voice.最後はクエストの進め方をレクチャーします);
                        });
                        subject.Subscribe(a =>
                        {
                            BalloonController.OnNextToVoice();
                        });
                        subject.Subscribe(a =>
                        {
                            BalloonController.SetBalloonText(Voice.バトルボタンをタップしてください);
                        });
                        subject.Subscribe(a =>
                        {
                            BalloonController.OnNextToVoice();
                        });
                        subject.Subscribe(__ =>
                        {
                            // The footer battle button is re-enabled so that the framed tap opens
                            // the battle menu.
                            GlobalNavigatorMainMenuManager.Instance.FooterBattleButton.enabled = true;
                            ArrowController.gameObject.SetActive(false);
                            // Makes the battle menu's close button non-interactable so that the
                            // player cannot leave the menu before the quest step starts.
                            uiHomeManager.UIHomeBattleMenuController.CloseButton.interactable = false;
                            // The next state expects the battle menu to be open with its close
                            // button locked.
                            NavigateTo(ClientTutorialState.バトルメニューのクエスト);
                        });
					});
				}, ex => { clientNavigatorManager.ClearNavigator(); }
				));
		}
	}
}
