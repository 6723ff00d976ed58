using Benchmark;
using Elements;
using Elements.RealTime;
using Tutorial;
using System;
using UnityEngine;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Core;
using UniRx;

namespace Tutorial.Navigator
{
	/// <summary>
	/// Tutorial step that leads from the sub menu to the party top screen through the footer party
	/// button.
	/// </summary>
	class PartySubMenuToPartyTopTutorialNavigator : TutorialNavigator
	{
		public PartySubMenuToPartyTopTutorialNavigator(MonoBehaviour caller, ClientTutorialState clientTutorialState, TutorialStartPrefabController startController, TutorialArrowPrefabController arrowController, TutorialBalloonPrefabController balloonController, TutorialFramePrefabController frameController, GameObject tutorialArrowPrefab, IObservable<Unit> click) : base(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click)
		{   
			caller.StartCoroutine(Navigate(() =>
			{
						startController.StartTutorial(GlobalNavigatorSubMenuManager.Instance.FooterPartyButton.gameObject,() =>
						{
							// With input off, the footer button can only be reached through the
							// frame click receiver set below.
							SwitchEventSystem(false);
							NormalModeClick = () =>
							{
								BalloonController.SetBalloonText(Voice.続いてパーティ編成ボタンをタップしてください);
							};
							ActiveFrameObjectWithArrow(GlobalNavigatorSubMenuManager.Instance.FooterPartyButton.gameObject, GlobalNavigatorSubMenuManager.Instance.FooterPartyButtonArrow);
							SwitchFrameClickReceiveObject(GlobalNavigatorSubMenuManager.Instance.FooterPartyButton.gameObject);

							// The tap stream is shared, so the text, voice and unlock blocks all
							// see each tap in subscription order.
							IObservable<Unit> subject = this.MouseButtonDownAsObservable.Share();
							subject.Subscribe(a =>
							{
								BalloonController.SetBalloonText(Voice.続いてパーティ編成ボタンをタップしてください);
							});
							subject.Subscribe(a =>
							{
								BalloonController.OnNextToVoice();
							});
							subject.Subscribe(__ =>
							{
								// Re-enables the footer button component so that the tap through
								// the frame can actually open the party screen.
								GlobalNavigatorSubMenuManager.Instance.FooterPartyButton.enabled = true;
								ArrowController.gameObject.SetActive(false);
							});
						});
					},
				ex => { clientNavigatorManager.ClearNavigator(); }
				));
		}
	}
}
