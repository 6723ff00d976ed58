using System;
using UnityEngine;
using Assets.Scripts.Core;
using Assets.Scripts.EnumValues;
using Assets.Scripts.DataModel;
using UniRx;

namespace Tutorial.Navigator
{
	/// <summary>
	/// Tutorial step for choosing the quest stage.
	/// </summary>
	class QuestStageSelectTutorialNavigator : TutorialNavigator
	{
		public QuestStageSelectTutorialNavigator(MonoBehaviour caller, ClientTutorialState clientTutorialState, TutorialStartPrefabController startController, TutorialArrowPrefabController arrowController, TutorialBalloonPrefabController balloonController, TutorialFramePrefabController frameController, GameObject tutorialArrowPrefab, IObservable<Unit> click) : base(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click)
		{
			caller.StartCoroutine(Navigate(
				() =>
				{
					var questSelectManager = clientTutorialState.QuestSelectManager;
					// The anchor is the currently selected stage button, so a stage has to be
					// selected already.
					startController.StartTutorial(ClientTutorialState.ローカライズ.ステージ2, questSelectManager.GetSelectingQuestStageButton().gameObject, () =>
					{
						// Stages that are not cleared are locked so that only the guided stage can
						// be chosen.
						questSelectManager.LockSelectingQuestStageNotClearButtons();
						NormalModeClick = () => { BalloonController.SetQuestBalloonText(Voice.続いてステージを選択します); };

                        // The shared stream delivers each tap to the text, voice and release
                        // blocks in order.
                        IObservable<Unit> subject = this.MouseButtonDownAsObservable.Share();
                        subject.Subscribe(a =>
                        {
                            BalloonController.SetQuestBalloonText(Voice.続いてステージを選択します);
                        });
                        subject.Subscribe(a =>
                        {
                            BalloonController.OnNextToVoice();
                        });
                        subject.Subscribe(a =>
                        {
                            // Hides the balloon and turns input back on so that the stage can be
                            // tapped.
                            BalloonController.gameObject.SetActive(false);
                            SwitchEventSystem(true);
                        });
					}, new Vector3(310f, 30f, 0f));
				}, ex => { clientNavigatorManager.ClearNavigator(); }
				));
		}
	}
}
