using System;
using UnityEngine;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Core;
using UniRx;

namespace Tutorial.Navigator
{
	/// <summary>
	/// Tutorial step for choosing the quest area, after which normal play resumes.
	/// </summary>
	class QuestAreaSelectTutorialNavigator : TutorialNavigator
	{
		public QuestAreaSelectTutorialNavigator(MonoBehaviour caller, ClientTutorialState clientTutorialState, TutorialStartPrefabController startController, TutorialArrowPrefabController arrowController, TutorialBalloonPrefabController balloonController, TutorialFramePrefabController frameController, GameObject tutorialArrowPrefab, IObservable<Unit> click) : base(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click)
		{
			caller.StartCoroutine(Navigate(
				() =>
				{
					var questSelectManager = clientTutorialState.QuestSelectManager;
					// The anchor is whichever area button is currently selected, so that selection
					// has to exist when the step starts.
					startController.StartTutorial(ClientTutorialState.ローカライズ.クエストエリア1, questSelectManager.GetSelectingQuestAreaButton().gameObject, () =>
					{
						// The other area buttons are locked so that only the guided area can be
						// chosen.
						questSelectManager.LockQuestAreaButtons();
						NormalModeClick = () => { BalloonController.SetQuestBalloonText(Voice.最後にエリアを選択します); };

                        // The text, voice and release blocks see each shared tap in subscription
                        // order.
                        IObservable<Unit> subject = this.MouseButtonDownAsObservable.Share();
                        subject.Subscribe(a =>
                        {
                            BalloonController.SetQuestBalloonText(Voice.最後にエリアを選択します);
                        });
                        subject.Subscribe(a =>
                        {
                            BalloonController.OnNextToVoice();
                        });
                        subject.Subscribe(a =>
                        {
                            // Hides the balloon and turns input back on, which ends the guided
                            // part of this screen.
                            BalloonController.gameObject.SetActive(false);
                            SwitchEventSystem(true);
                        });
					}, new Vector3(-300f, -450f, 0f));
				}, ex => { clientNavigatorManager.ClearNavigator(); }
				));
		}
	}
}
