using System;
using UnityEngine;
using Assets.Scripts.Core;
using Assets.Scripts.EnumValues;
using UnityEngine.UI;
using UniRx;

namespace Tutorial.Navigator
{
	/// <summary>
	/// Tutorial step that points at the quest button inside the home battle menu.
	/// </summary>
	class BattleMenuToQuestTopTutorialNavigator : TutorialNavigator
	{
		public BattleMenuToQuestTopTutorialNavigator(MonoBehaviour caller, ClientTutorialState clientTutorialState, TutorialStartPrefabController startController, TutorialArrowPrefabController arrowController, TutorialBalloonPrefabController balloonController, TutorialFramePrefabController frameController, GameObject tutorialArrowPrefab, IObservable<Unit> click) : base(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click)
		{
			caller.StartCoroutine(Navigate(() =>
				{
					var uiHomeManager = GameObject.Find("UIHomeManager").GetComponent<UIHomeManager>();
					var uiHomeBattleMenu = uiHomeManager.UIHomeBattleMenuController;
					// The battle menu view has to be shown before the quest button is used as the
					// anchor and framed.
					uiHomeBattleMenu.ShowAnwserView();
					startController.StartTutorial(uiHomeBattleMenu.MenuQuestButton.gameObject, () =>
					{
						// Input is off, so only the quest button, made the frame click receiver
						// below, can react.
						SwitchEventSystem(false);
						NormalModeClick = () => { BalloonController.SetBalloonText(Voice.クエストボタンをタップしてください); };
						ActiveFrameObjectWithArrow(uiHomeBattleMenu.MenuQuestButton.gameObject, uiHomeBattleMenu.MenuQuestButtonArrow);
						SwitchFrameClickReceiveObject(uiHomeBattleMenu.MenuQuestButton.gameObject);

                        // All blocks receive each shared tap in the order they are subscribed.
                        IObservable<Unit> subject = this.MouseButtonDownAsObservable.Share();
                        subject.Subscribe(a =>
                        {
                            BalloonController.SetBalloonText(Voice.クエストボタンをタップしてください);
                        });
                        subject.Subscribe(a =>
                        {
                            BalloonController.OnNextToVoice();
                        });
                        subject.Subscribe(__ =>
                        {
                            // The arrow is hidden, but the frame stays on the quest button.
                            ArrowController.gameObject.SetActive(false);
                        });
                    }, new Vector3(0f, 60f, 0f), true, false);
				}, ex => { clientNavigatorManager.ClearNavigator(); }
				));
		}
	}
}
