using System;
using UnityEngine;
using Assets.Scripts.Core;
using Assets.Scripts.EnumValues;
using UniRx;

namespace Tutorial.Navigator
{
	/// <summary>
	/// Tutorial step that makes the player pick solo play in the mode panel.
	/// </summary>
	class QuestModeSelectTutorialNavigator : TutorialNavigator
	{
		public QuestModeSelectTutorialNavigator(MonoBehaviour caller, ClientTutorialState clientTutorialState, TutorialStartPrefabController startController, TutorialArrowPrefabController arrowController, TutorialBalloonPrefabController balloonController, TutorialFramePrefabController frameController, GameObject tutorialArrowPrefab, IObservable<Unit> click) : base(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click)
		{
			caller.StartCoroutine(Navigate(
				() =>
				{
					var questModePanel = clientTutorialState.QuestSelectManager.QuestModeSelectController;
					// This overload takes the offset and flags before the callback, unlike the
					// other steps, which pass them after it.
					startController.StartTutorial(ClientTutorialState.ローカライズ.タップしてスタート, questModePanel.SoloButton.gameObject, new Vector3(200f, 150f, 0), false, false, () =>
					{
						// With input off, only the solo button, set as the frame click receiver,
						// responds.
						SwitchEventSystem(false);
						NormalModeClick = () => { BalloonController.SetQuestBalloonText(Voice.一人で遊ぶか周りの友達と遊ぶかを選択します); };
						ActiveFrameObjectWithArrow(questModePanel.SoloButton.gameObject, questModePanel.SoloButtonArrow);
						SwitchFrameClickReceiveObject(questModePanel.SoloButton.gameObject);

                        // Subscribers on the shared tap stream run in the order added, so the two
                        // lines play in sequence.
                        IObservable<Unit> subject = this.MouseButtonDownAsObservable.Share();
                        subject.Subscribe(a =>
                        {
                            BalloonController.SetQuestBalloonText(Voice.一人で遊ぶか周りの友達と遊ぶかを選択します);
                        });
                        subject.Subscribe(a =>
                        {
                            BalloonController.OnNextToVoice();
                            BalloonController.SetQuestBalloonText(Voice.ここではソロプレイを選択しましょう);
                        });
                        subject.Subscribe(a =>
                        {
                            BalloonController.OnNextToVoice();
                        });
                        subject.Subscribe(__ =>
                        {
                            // Only the arrow is hidden; the solo button keeps the frame for the
                            // player's tap.
                            ArrowController.gameObject.SetActive(false);
                        });
					});
				}, ex => { clientNavigatorManager.ClearNavigator(); }
				));
		}
	}
}
