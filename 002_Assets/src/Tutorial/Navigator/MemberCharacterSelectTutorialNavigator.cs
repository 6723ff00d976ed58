using System;
using UnityEngine;
using Assets.Scripts.Core;
using Assets.Scripts.EnumValues;
using UniRx;

namespace Tutorial.Navigator
{
    /// <summary>
    /// Tutorial step that frames the character obtained from the gacha in the party member list,
    /// then moves on to the save step.
    /// </summary>
    class MemberCharacterSelectTutorialNavigator : TutorialNavigator
    {
        public MemberCharacterSelectTutorialNavigator(MonoBehaviour caller, ClientTutorialState clientTutorialState, TutorialStartPrefabController startController, TutorialArrowPrefabController arrowController, TutorialBalloonPrefabController balloonController, TutorialFramePrefabController frameController, GameObject tutorialArrowPrefab, IObservable<Unit> click) : base(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click)
        {
            // Navigate takes the step body and an error handler. The error handler clears the
            // current navigator, so a failure here ends the guided flow instead of leaving the
            // overlay up.
            caller.StartCoroutine(Navigate(
                () =>
                {
                    // GameObject.Find returns null when no active object has this name. The step
                    // therefore has to run only after the member change screen is shown, or the
                    // GetComponent call throws into the error handler.
                    var uiPartyMemberChangeManager = GameObject.Find("UIPartyMemberChangeManager").GetComponent<UIPartyMemberChangeManager>();
                    var characterIconManager = uiPartyMemberChangeManager.CharacterListScrollViewManager.CharacterRect.GetComponent <CharacterIconManager> ();
                    // The step is anchored on the level base juel counter rather than on the icon
                    // itself. The trailing arguments are passed positionally, so their order must
                    // match the StartTutorial overload.
                    startController.StartTutorial(characterIconManager.LevelBaseManager.ShowJuelCount, () =>
                    {
                        // Normal input is turned off so that only the framed object can receive
                        // the tap.
                        SwitchEventSystem(false);
                        NormalModeClick = () => { BalloonController.SetBalloonText(Voice.先ほどガチャで入手したキャラクターをタップで選択しましょう); };
                        ActiveFrameObjectWithArrow(characterIconManager.gameObject, characterIconManager.ArrowObject);
                        SwitchFrameClickReceiveObject(characterIconManager.ColorFrame);

                        // Share makes every subscriber below see the same tap stream. Rx notifies
                        // subscribers in the order they were added, so reordering these blocks
                        // changes the order of text, voice and hand-off.
                        IObservable<Unit> subject = this.MouseButtonDownAsObservable.Share();
                        subject.Subscribe(a =>
                        {
                            BalloonController.SetBalloonText(Voice.先ほどガチャで入手したキャラクターをタップで選択しましょう);
                        });
                        subject.Subscribe(a =>
                        {
                            BalloonController.OnNextToVoice();
                        });
                        subject.Subscribe(__ =>
                        {
                            // All spawned arrows are hidden and the list is emptied before the
                            // save button arrow is added, so that only one arrow stays visible.
                            ArrowControllers.ForEach(x => { x.gameObject.SetActive(false); });
                            ArrowControllers.Clear();
                            ActiveFrameObjectWithArrow(clientTutorialState.TutorialSaveBtn, clientTutorialState.SaveBtnArrow);
                            // Hands control to the party save step, whose navigator expects the
                            // save button to be framed already.
                            NavigateTo(ClientTutorialState.パーティメンバー編成セーブ);
                        });

                    }, new Vector3(442f, 140f, 0), false, false, true, 1, false);

                }, ex => { clientNavigatorManager.ClearNavigator(); }
                ));
        }
    }
}
