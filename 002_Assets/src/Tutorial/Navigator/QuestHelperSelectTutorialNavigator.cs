using System;
using UnityEngine;
using Assets.Scripts.Core;
using Assets.Scripts.EnumValues;
using Assets.Scripts.DataModel;
using UniRx;

namespace Tutorial.Navigator
{
	/// <summary>
	/// Tutorial step that explains the fifth helper slot and lets the player pick a helper.
	/// </summary>
	class QuestHelperSelectTutorialNavigator : TutorialNavigator
	{
		public QuestHelperSelectTutorialNavigator(MonoBehaviour caller, ClientTutorialState clientTutorialState, TutorialStartPrefabController startController, TutorialArrowPrefabController arrowController, TutorialBalloonPrefabController balloonController, TutorialFramePrefabController frameController, GameObject tutorialArrowPrefab, IObservable<Unit> click) : base(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click)
		{
			caller.StartCoroutine(Navigate(
				() =>
				{
					var questSelectManager = clientTutorialState.QuestSelectManager;
					// Index 4 is the fifth party icon, which is the helper slot. The list must
					// therefore hold at least five icons.
					startController.StartTutorial(ClientTutorialState.ローカライズ.キャラクター, questSelectManager.QuestSelectViewPartyManager.QuestPartyMemberIcons[4].gameObject, () =>
					{
						// Multi join member buttons are locked, and only the helper slot gets a
						// click event.
						questSelectManager.LockMultiJoinPartyMemberButtons();
						questSelectManager.SetHelperMemberClickEvent();
						NormalModeClick = () => { BalloonController.SetQuestBalloonText(Voice.クエストに参加させることができるのは4体までですが5体目をフレンドや); };

                        IObservable<Unit> subject = MouseButtonDownAsObservable.Share();
                        subject.Subscribe(a =>
                        {
                            BalloonController.SetQuestBalloonText(Voice.クエストに参加させることができるのは4体までですが5体目をフレンドや);

                        });
                        // The voice advances and the second line is set in the same handler, so
                        // one tap both plays the next line and replaces the text.
                        subject.Subscribe(a =>
                        {
                            BalloonController.OnNextToVoice();
                            BalloonController.SetQuestBalloonText(Voice.好きなキャラクターをタップしてください);
                        });
                        subject.Subscribe(a =>
                        {
                            BalloonController.OnNextToVoice();
                        });
                        subject.Subscribe(a =>
                        {
                            // Hides the balloon and restores input so that the helper can be
                            // tapped.
                            BalloonController.gameObject.SetActive(false);
                            SwitchEventSystem(true);
                        });
					}, new Vector3(200f, -300f, 0f));
				}, ex => { clientNavigatorManager.ClearNavigator(); }
			));
		}
	}
}
