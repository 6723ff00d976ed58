/*
 * Guides the player to select every material character for enhancement fusion. After three balloon
 * lines, each followed by OnNextToVoice, the last step locks the main canvas and gives each icon
 * from FindMaterials its own arrow and an interactable CanvasGroup. It records how many arrows
 * were made in TutorialStateManager.NeedMaterialsCount. The InformationExecuteButton handler hides
 * and clears the arrows only once the number of selected characters equals that count, and only
 * while TutorialState is 強化合成素材選択.
 */
using System;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Tutorial.Navigator
{
    class FusionMaterialSelectTutorialNavigator : TutorialNavigator
    {
        public FusionMaterialSelectTutorialNavigator(MonoBehaviour caller, ClientTutorialState clientTutorialState, TutorialStartPrefabController startController, TutorialArrowPrefabController arrowController, TutorialBalloonPrefabController balloonController, TutorialFramePrefabController frameController, GameObject tutorialArrowPrefab, IObservable<Unit> click) : base(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click)
        {
        }


        internal override void Navigate()
        {
            var uiPartyFusionManager = SingletonMonoBehaviour<UIPartyFusionManager>.Instance;
            var characterIconManager = SingletonMonoBehaviour<CharacterIconManager>.Instance;
            Caller.AddRxComponent(lv =>
            {
                BalloonController.SetBalloonText(Voice.強化したいキャラクターが選択されました);
            },
            a =>
            {
                BalloonController.OnNextToVoice();
            }, a =>
            {
                BalloonController.SetBalloonText(Voice.続いて強化の為の素材キャラクターを選択しましょう);
            },
            a =>
            {
                BalloonController.OnNextToVoice();
            },
            a =>
            {
                BalloonController.SetBalloonText(Voice.先ほどクエストで入手したキャラクターを全てタップで選択し確認ボタンを押して下さい);
            },
            a =>
            {
                BalloonController.OnNextToVoice();
            }, a =>
            {
                BalloonController.gameObject.SetActive(false);
                uiPartyFusionManager.MainCanvasCanvasGroup.interactable = false;
                // Each material icon gets the same treatment as the base icon in the base select
                // step. Its CanvasGroup ignores parent groups so it stays tappable under the
                // locked main canvas, and it gets a half-scale arrow.
                var targetObjs = characterIconManager.FindMaterials();

                targetObjs.ForEach(target =>
                {
                    var canvasGroup = target.GetComponent<CanvasGroup>();
                    canvasGroup.ignoreParentGroups = true;
                    var arrow = GameObject.Instantiate(TutorialArrowPrefab);
                    arrow.name = "TutorialArrow";
                    arrow.transform.localScale = new Vector3(0.5f, 0.5f);
                    // Parenting with worldPositionStays false places the arrow (0, 100) from the
                    // icon. Moving it under SelectPanel with worldPositionStays true then keeps it
                    // at that spot.
                    arrow.transform.SetParent(target.transform, false);
                    var arrowController = arrow.GetComponent<TutorialArrowPrefabController>();
                    arrowController.SetArrowCursor(new Vector2(0, 100));
                    arrow.transform.SetParent(uiPartyFusionManager.SelectPanel.transform, true); ;
                    ArrowControllers.Add(arrowController);
                });

                // The needed count is the list size. For example, three material icons give three
                // arrows and NeedMaterialsCount 3. This matches the material count only if
                // ArrowControllers was empty when the step began.
                SingletonMonoBehaviour<TutorialStateManager>.Instance.NeedMaterialsCount = ArrowControllers.Count;

                ArrowController.SetArrowCursor(new Vector2(380, -520));
                // The execute button must also ignore parent groups, or the locked main canvas
                // would keep it from receiving the confirm tap.
                uiPartyFusionManager.InformationExecuteButton.GetComponent<CanvasGroup>().ignoreParentGroups = true;

                uiPartyFusionManager.InformationExecuteButton.OnClickResistOverlapAction(() =>
                {
                    if (TutorialState == ClientTutorialState.強化合成素材選択)
                    {
                        var selectedCharacterCount = characterIconManager.SelectedCharacters.Count;
                        // With NeedMaterialsCount 3, a click with two selected characters returns
                        // and keeps all arrows. A click with exactly three hides and clears them.
                        // This handler never calls NavigateTo.
                        if (SingletonMonoBehaviour<TutorialStateManager>.Instance.NeedMaterialsCount != selectedCharacterCount)
                        { return; }
                        ArrowControllers.ForEach(x => x.gameObject.SetActive(false));
                        ArrowControllers.Clear();
                        ArrowController.gameObject.SetActive(false);
                    }
                }
                , 0.5f);
                SwitchEventSystem(true);
            }
            );
        }
    }
}
