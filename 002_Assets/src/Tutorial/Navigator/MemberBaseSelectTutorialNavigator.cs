/*
 * Prompts the player to pick a party member to swap. One balloon line runs, then OnNextToVoice.
 * The last step then hides the shared arrow and returns the party member change screen's main
 * canvas group to following its parent groups. After that it moves the tutorial to
 * パーティメンバー編成入れ替えキャラクター選択.
 */
using System;
using Assets.Scripts.Core;
using Assets.Scripts.EnumValues;
using UniRx;
using UnityEngine;
using Assets.Scripts.Extensions;
using Assets.Scripts.Components.Common;

namespace Tutorial.Navigator
{
    class MemberBaseSelectTutorialNavigator : TutorialNavigator
    {
        public MemberBaseSelectTutorialNavigator(MonoBehaviour caller, ClientTutorialState clientTutorialState, TutorialStartPrefabController startController, TutorialArrowPrefabController arrowController, TutorialBalloonPrefabController balloonController, TutorialFramePrefabController frameController, GameObject tutorialArrowPrefab, IObservable<Unit> click) : base(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click)
        {
        }


        internal override void Navigate()
        {
            var uiPartyMemberChangeManager = SingletonMonoBehaviour<UIPartyMemberChangeManager>.Instance;
            var partyMemberSelectListManager = SingletonMonoBehaviour<PartyMemberSelectListManager>.Instance;
            Caller.AddRxComponent(a =>
            {
                BalloonController.SetBalloonText(Voice.入れ替えたいキャラクターをタップで選択しましょう);
            },
            a =>
            {
                BalloonController.OnNextToVoice();
            }, __ =>
            {
                ArrowController.gameObject.SetActive(false);
                var canvasGroup = uiPartyMemberChangeManager.MainCanvasCanvasGroup;
                // Setting ignoreParentGroups to false makes this CanvasGroup obey its parent
                // CanvasGroups again before the state changes.
                canvasGroup.ignoreParentGroups = false;
                NavigateTo(ClientTutorialState.パーティメンバー編成入れ替えキャラクター選択);
            }
            );
        }
    }
}
