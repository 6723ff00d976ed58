/*
 * Controls the battle menu button: once UIRootManager is ready, it runs the base Init and
 * registers OnClick on the button. A click while auto command is active, or during the battle step
 * of the tutorial, is handed to GlobalSceneHistory to run later. Otherwise the click selects,
 * which turns on menu mode and shows the menu background.
 */
using System.Collections;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Components.BattleSceneName.UIControllers;
using Assets.Scripts.Extensions;
using UnityEngine;

public class UIMenuController : AbstractUIMenuController
{
    public GameObject MenuBgObj;

    private IEnumerator Start()
    {
        // UIルートマネージャーの初期化待ち
        while (!SingletonMonoBehaviour<UIRootManager>.Exists || !SingletonMonoBehaviour<UIRootManager>.Instance.IsReady)
        {
            yield return null;
        }

        Init();
        SelfButton.OnClickResistOverlapAction(OnClick);
    }

    public void OnClick()
    {
        if (SingletonMonoBehaviour<UIRootManager>.Instance.AutoCommand.IsActivating.Value ||
            (SingletonMonoBehaviour<BattleDataHolder>.Instance.IsTutorial &&
             SingletonMonoBehaviour<GlobalObject>.Instance.IsTutorial &&
             SingletonMonoBehaviour<GlobalObject>.Instance.TutorialUser.TutorialStatus ==
             Burst.Shared.Common.AppCode.TutorialState.Battle))
        {
            GlobalSceneHistory.AddAction(OnClick); // ゲーム終了前のゴミ掃除対策で無名メソッドじゃない
            return;
        }

        OnSelect();
    }

    public override void OnDisableStart()
    {
        if (IsSelected)
        {
            OnSelectEnd();
        }

        SelfButton.interactable = false;
        DisableImage.SetActive(true);
    }

    public override void OnDisableEnd()
    {
        // チュートリアルイベント毎のディセーブルのみ無効にする
        if (UiRootManager.IsAttackMode || IsTutorialEvent)
        {
            // Attack mode or a tutorial event keeps the button disabled;
            // UIRootManager.OnMenuEnable clears IsAttackMode before it calls this.
            return;
        }

        DisableImage.SetActive(false);
        SelfButton.interactable = true;
    }

    public override void OnSelectStart()
    {
        OnChangeLayer(false);

        // The chained assignment sets both IsMenuMode and IsSelected to true, and the background
        // is shown with that same value.
        var selected = UiRootManager.IsMenuMode = IsSelected = true;
        MenuBgObj.SetActive(selected);
    }

    public override void OnSelectEnd()
    {
        OnChangeLayer(true);

        var selected = UiRootManager.IsMenuMode = IsSelected = false;
        MenuBgObj.SetActive(selected);
    }
}
