using System;
using UnityEngine;
using Assets.Scripts.Core;
using Assets.Scripts.EnumValues;
using UniRx;

namespace Tutorial.Navigator
{
	/// <summary>
	/// Tutorial step that points the player to the main quest type.
	/// </summary>
	class QuestTypeSelectTutorialNavigator : TutorialNavigator
	{
		public QuestTypeSelectTutorialNavigator(MonoBehaviour caller, ClientTutorialState clientTutorialState, TutorialStartPrefabController startController, TutorialArrowPrefabController arrowController, TutorialBalloonPrefabController balloonController, TutorialFramePrefabController frameController, GameObject tutorialArrowPrefab, IObservable<Unit> click) : base(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click)
		{
			caller.StartCoroutine(Navigate(
				() =>
				{
					var questModePanel = clientTutorialState.QuestSelectManager.QuestTypeSelectController;
					startController.StartTutorial(ClientTutorialState.ローカライズ.メイン, questModePanel.MainQuestButton.gameObject, () =>
					{
						// SwitchEventSystem is not called, so input stays as the previous step
						// left it.
						NormalModeClick = () => { BalloonController.SetQuestBalloonText(Voice.メインクエストを選択します); };
                        // The subscribers on the shared stream run in the order added.
                        IObservable<Unit> subject = MouseButtonDownAsObservable.Share();
                        subject.Subscribe(a =>
                        {
                            BalloonController.SetQuestBalloonText(Voice.メインクエストを選択します);
                        });
                        subject.Subscribe(a =>
                        {
                            BalloonController.OnNextToVoice();
                        });
                        subject.Subscribe(__ =>
                        {
                            // Only the arrow is hidden; choosing the main quest is left to the
                            // player.
                            ArrowController.gameObject.SetActive(false);
                        });
					});
				}, ex => { clientNavigatorManager.ClearNavigator(); }
				));
		}
	}
}
