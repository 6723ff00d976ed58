using System;
using UnityEngine;
using Assets.Scripts.Core;
using Assets.Scripts.EnumValues;
using UniRx;
using Assets.Scripts.Extensions;

namespace Tutorial.Navigator
{
    /// <summary>
    /// Tutorial step that asks for the character obtained from the gacha in the party member list,
    /// then moves on to the save step.
    /// </summary>
    class MemberCharacterSelectTutorialNavigator : TutorialNavigator
    {
        public MemberCharacterSelectTutorialNavigator(MonoBehaviour caller, ClientTutorialState clientTutorialState, TutorialStartPrefabController startController, TutorialArrowPrefabController arrowController, TutorialBalloonPrefabController balloonController, TutorialFramePrefabController frameController, GameObject tutorialArrowPrefab, IObservable<Unit> click) : base(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click)
        {
        }

        internal override void Navigate()
        {
            Caller.AddRxComponent(
                a =>
                {
                    BalloonController.SetBalloonText(Voice.先ほどガチャで入手したキャラクターをタップで選択しましょう);
                },
                a =>
                {
                    BalloonController.OnNextToVoice();
                },
                __ =>
                {
                    // All spawned arrows are hidden and the list is emptied before the save step starts.
                    ArrowControllers.ForEach(x => { x.gameObject.SetActive(false); });
                    ArrowControllers.Clear();
                    NavigateTo(ClientTutorialState.パーティメンバー編成セーブ);
                }
            );
        }
    }
}
