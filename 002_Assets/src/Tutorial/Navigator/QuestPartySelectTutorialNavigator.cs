using System;
using UnityEngine;
using Assets.Scripts.Core;
using Assets.Scripts.EnumValues;
using Assets.Scripts.DataModel;
using Assets.Scripts.Components.Common;
using UniRx;

namespace Tutorial.Navigator
{
	/// <summary>
	/// Tutorial step at the party selection, which explains the start button.
	/// </summary>
	class QuestPartySelectTutorialNavigator : TutorialNavigator
	{
		public QuestPartySelectTutorialNavigator(MonoBehaviour caller, ClientTutorialState clientTutorialState, TutorialStartPrefabController startController, TutorialArrowPrefabController arrowController, TutorialBalloonPrefabController balloonController, TutorialFramePrefabController frameController, GameObject tutorialArrowPrefab, IObservable<Unit> click) : base(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click)
		{
			caller.StartCoroutine(Navigate(
				() =>
				{
					var questSelectManager = clientTutorialState.QuestSelectManager;

					// The anchor is the start button of the party button controller, so that
					// controller must be built first.
					startController.StartTutorial(ClientTutorialState.ローカライズ.スタート, questSelectManager.QuestSelectPartyBtnController.StartBtn.gameObject, () =>
					{
						// Input stays off until the hand-off block.
						SwitchEventSystem(false);
						NormalModeClick = () => { BalloonController.SetQuestBalloonText(Voice.これでクエストに行く準備が整いました); };

                        // The text, voice and deck selection blocks receive each shared tap in
                        // subscription order.
                        IObservable<Unit> subject = this.MouseButtonDownAsObservable.Share();
                        subject.Subscribe(a =>
                        {
                            BalloonController.SetQuestBalloonText(Voice.これでクエストに行く準備が整いました);
                        });
                        subject.Subscribe(a =>
                        {
                            BalloonController.OnNextToVoice();
                            BalloonController.SetQuestBalloonText(Voice.スタートボタンをタップしてバトルに向かいましょう);

                        });
                        subject.Subscribe(a =>
                        {
                            BalloonController.OnNextToVoice();
                        });
                        subject.Subscribe(__ =>
                        {
                            ArrowController.gameObject.SetActive(false);
                            // Selects deck 1 with no multi join as the tutorial party, right after
                            // the arrow is hidden.
                            SingletonMonoBehaviour<QuestSelectManager>.Instance.OnSelectDeck(1, QuestSelectManager.MultiJoinType.なし);
                        });
					});
				}, ex => { clientNavigatorManager.ClearNavigator(); }
				));
		}
	}
}
