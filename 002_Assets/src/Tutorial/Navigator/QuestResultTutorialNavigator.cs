using System;
using UnityEngine;
using Assets.Scripts.Core;
using Assets.Scripts.EnumValues;
using UniRx;

namespace Tutorial.Navigator
{
	/// <summary>
	/// Tutorial step on the quest result screen that introduces raid battles.
	/// </summary>
	class QuestResultTutorialNavigator : TutorialNavigator
	{
		public QuestResultTutorialNavigator(MonoBehaviour caller, ClientTutorialState clientTutorialState, TutorialStartPrefabController startController, TutorialArrowPrefabController arrowController, TutorialBalloonPrefabController balloonController, TutorialFramePrefabController frameController, GameObject tutorialArrowPrefab, IObservable<Unit> click) : base(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click)
		{
			caller.StartCoroutine(Navigate(
				() =>
				{
					// A null anchor is passed, so this step frames no button.
					startController.StartTutorial(null, () =>
					{
						NormalModeClick = () => { BalloonController.SetQuestBalloonText(Voice.クエストを進めていくと多人数協力型コンテンツであるレイドバトルが開放); };

                        IObservable<Unit> subject = this.MouseButtonDownAsObservable.Share();
                        subject.Subscribe(a =>
                        {
                            BalloonController.SetQuestBalloonText(Voice.クエストを進めていくと多人数協力型コンテンツであるレイドバトルが開放);
                        });
                        subject.Subscribe(a =>
                        {
                            BalloonController.OnNextToVoice();
                        });
                        // Hides the balloon and restores input, which ends the guided part after
                        // the line has played.
                        subject.Subscribe(a =>
                        {
                            BalloonController.gameObject.SetActive(false);
                            SwitchEventSystem(true);
                        });
					});
				}, ex => { clientNavigatorManager.ClearNavigator(); }
			));
		}
	}
}
