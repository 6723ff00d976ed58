using System;
using UnityEngine;
using Assets.Scripts.Core;
using Assets.Scripts.EnumValues;
using UniRx;

namespace Tutorial.Navigator
{
	/// <summary>
	/// Tutorial step that frames the member OK button to finish party editing.
	/// </summary>
	class MemberSaveToPartyTopTutorialNavigator : TutorialNavigator
	{
		public MemberSaveToPartyTopTutorialNavigator(MonoBehaviour caller, ClientTutorialState clientTutorialState, TutorialStartPrefabController startController, TutorialArrowPrefabController arrowController, TutorialBalloonPrefabController balloonController, TutorialFramePrefabController frameController, GameObject tutorialArrowPrefab, IObservable<Unit> click) : base(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click)
		{
			caller.StartCoroutine(Navigate(
				() =>
				{
					// Depends on the member change screen being active, because Find cannot see
					// inactive objects.
					var uiPartyMemberChangeManager = GameObject.Find("UIPartyMemberChangeManager").GetComponent<UIPartyMemberChangeManager>();
					startController.StartTutorial(uiPartyMemberChangeManager.PartyMemberChange.MemberOKButton.gameObject, () =>
					{
						// Input is disabled here. Unlike the neighbouring steps, this step never
						// calls SwitchFrameClickReceiveObject, so the framed button relies on the
						// frame set up earlier.
						SwitchEventSystem(false);
						NormalModeClick = () => { BalloonController.SetBalloonText(Voice.セーブボタンをタップするとパーティ編成が完了します); };
						ActiveFrameObjectWithArrow(uiPartyMemberChangeManager.PartyMemberChange.MemberOKButton.gameObject, uiPartyMemberChangeManager.PartyMemberChange.MemberOKButtonArrow);

                        // The shared stream delivers each tap to the subscribers in the order they
                        // were added below.
                        IObservable<Unit> subject = this.MouseButtonDownAsObservable.Share();
                        subject.Subscribe(a =>
                        {
                            BalloonController.SetBalloonText(Voice.セーブボタンをタップするとパーティ編成が完了します);
                        });
                        subject.Subscribe(a =>
                        {
                            BalloonController.OnNextToVoice();
                        });
                        subject.Subscribe(__ =>
                        {
                            // Only the single base arrow is hidden; any extra arrows in
                            // ArrowControllers stay as they are.
                            ArrowController.gameObject.SetActive(false);
                        });
					});
				}, ex => { clientNavigatorManager.ClearNavigator(); }
				));
		}
	}
}
