/*
 * Walks the player through picking the base character for enhancement fusion. Navigate hands
 * Caller.AddRxComponent an ordered list of steps: two balloon lines, each followed by
 * OnNextToVoice, then a final step. That step locks the main canvas, highlights only the icon from
 * CharacterIconManager.FindCharacterSelectedInTutorial and the base select button, and hooks the
 * button's click. The icon's extra arrow goes into the inherited ArrowControllers list, and the
 * click handler empties that list again; the shared ArrowController points at the button.
 */
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Tutorial.Navigator
{
    class FusionBaseSelectTutorialNavigator : TutorialNavigator
    {
        public FusionBaseSelectTutorialNavigator(MonoBehaviour caller, ClientTutorialState clientTutorialState, TutorialStartPrefabController startController, TutorialArrowPrefabController arrowController, TutorialBalloonPrefabController balloonController, TutorialFramePrefabController frameController, GameObject tutorialArrowPrefab, IObservable<Unit> click) : base(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click)
        {
        }


        internal override void Navigate()
        {
            var uiPartyFusionManager = SingletonMonoBehaviour<UIPartyFusionManager>.Instance;
            var characterIconManager = SingletonMonoBehaviour<CharacterIconManager>.Instance;
            Caller.AddRxComponent(lv =>
            {
                BalloonController.SetBalloonText(Voice.まずは強化したいキャラクターを選択します);
            },
            a =>
            {
                BalloonController.OnNextToVoice();
            }, a =>
            {
                BalloonController.SetBalloonText(Voice.キャラクターをタップで選択し決定ボタンを押してください);
            },
            a =>
            {
                BalloonController.OnNextToVoice();
            }, a =>
            {
                BalloonController.gameObject.SetActive(false);
                // A non-interactable CanvasGroup blocks taps on everything it governs. The icon
                // and the select button below set ignoreParentGroups so they are not bound by
                // parent groups and stay usable.
                uiPartyFusionManager.MainCanvasCanvasGroup.interactable = false;
                GameObject targetObj = characterIconManager.FindCharacterSelectedInTutorial();
                var canvasGroup = targetObj.GetComponent<CanvasGroup>();
                canvasGroup.ignoreParentGroups = true;
                var arrow = GameObject.Instantiate(TutorialArrowPrefab);
                arrow.name = "TutorialArrow";
                arrow.transform.localScale = new Vector3(0.5f, 0.5f);
                // The arrow is first parented to the icon with worldPositionStays false, so the
                // (0, 100) cursor offset is applied relative to the icon. It is then moved under
                // SelectPanel with worldPositionStays true, which keeps that on-screen spot.
                arrow.transform.SetParent(targetObj.transform, false);
                var arrowController = arrow.GetComponent<TutorialArrowPrefabController>();
                arrowController.SetArrowCursor(new Vector2(0, 100));
                arrow.transform.SetParent(uiPartyFusionManager.SelectPanel.transform, true);
                ArrowControllers.Add(arrowController);
                // The shared arrow is pointed at the fixed position (380, -520), the same position
                // the confirm and material steps use.
                ArrowController.SetArrowCursor(new Vector2(380, -520));
                uiPartyFusionManager.BaseCharacterSelectButton.GetComponent<CanvasGroup>().ignoreParentGroups = true;
                uiPartyFusionManager.BaseCharacterSelectButton.OnClickResistOverlapAction(() =>
                {
                    // A tap with no base character chosen yet returns early and leaves every arrow
                    // visible. This handler hides arrows but does not itself change the tutorial
                    // state.
                    var baseCharacter = characterIconManager.BaseCharacter.Value;
                    if (baseCharacter == null) { return; }
                    ArrowControllers.ForEach(x => x.gameObject.SetActive(false));
                    ArrowControllers.Clear();
                    ArrowController.gameObject.SetActive(false);
                }
                , 0.5f);
                // Called last in the final step, after the highlights and the click handler are in
                // place.
                SwitchEventSystem(true);
            }
            );
        }
    }
}
