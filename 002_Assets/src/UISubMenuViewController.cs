/*
 * Hooks five sub-menu views (log, element help, stamps, settings, ranking) to their open and back
 * buttons in Awake and fills the element help label. Each open button toggles its view, and each
 * back button hides it. Every change also hands GlobalSceneHistory an action: either one that
 * toggles the same view again, or one that calls UIRootManager's UiMenuController.OnClick. All ten
 * buttons are registered through OnClickResistOverlapAction with 1f.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using Assets.Scripts;
using Assets.Scripts.Extensions;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using UniRx;

/// <summary>
/// UISubMenuをコントロールする
/// </summary>
public class UISubMenuViewController : MonoBehaviour
{
    /// <summary>
    /// ゲーム設定View
    /// </summary>
    public GameObject SettingViewGameObject;
    /// <summary>
    /// 属性解説View(勝つよりコマンド表)
    /// </summary>
    public GameObject ElementViewGameObject;
    /// <summary>
    /// プレイヤーのスタンプView
    /// </summary>
    public GameObject StampViewGameObject;
    /// <summary>
    /// ゲームログ(リッチログ)View
    /// </summary>
    public GameObject LogViewGameObject;
    /// <summary>
    /// 順位表表示View
    /// </summary>
    public GameObject RankingViewGameObject;
    /// <summary>
    /// ゲームログView開くボタン
    /// </summary>
    public Button LogViewButton;
    /// <summary>
    /// 属性解説Viewを開く
    /// </summary>
    public Button ElementViewButton;
    /// <summary>
    /// スタンプViewを開く
    /// </summary>
    public Button StampViewButton;
    /// <summary>
    /// 設定Viewを開く
    /// </summary>
    public Button SettingViewButton;
    /// <summary>
    /// ランキングViewを開く
    /// </summary>
    public Button RankingViewButton;
    /// <summary>
    /// ゲームログViewを閉じる
    /// </summary>
    public Button LogViewBackButton;
    /// <summary>
    /// Element属性View 閉じるボタン
    /// </summary>
    public Button ElementBackViewButton;
    /// <summary>
    /// スタンプView 閉じるボタン
    /// </summary>
    public Button StampViewBackButton;
    /// <summary>
    /// 設定View 閉じるボタン
    /// </summary>
    public Button SettingViewBackButton;
    /// <summary>
    /// ランキングView 閉じるボタン
    /// </summary>
    public Button RankingViewBackButton;

    /// <summary>
    /// ダメージ計算式Text
    /// </summary>
    public Text ElementHelpLabel;
    private void Awake()
    {
        LogViewButton.OnClickResistOverlapAction(() => OnClick(LogViewGameObject), 1f);
        ElementViewButton.OnClickResistOverlapAction(() => OnClick(ElementViewGameObject), 1f);
        StampViewButton.OnClickResistOverlapAction(() => OnClick(StampViewGameObject), 1f);
        SettingViewButton.OnClickResistOverlapAction(() => OnClick(SettingViewGameObject), 1f);
        RankingViewButton.OnClickResistOverlapAction(() => OnClick(RankingViewGameObject), 1f);

        LogViewBackButton.OnClickResistOverlapAction(() => OnClose(LogViewGameObject), 1f);
        ElementBackViewButton.OnClickResistOverlapAction(() => OnClose(ElementViewGameObject), 1f);
        StampViewBackButton.OnClickResistOverlapAction(() => OnClose(StampViewGameObject), 1f);
        SettingViewBackButton.OnClickResistOverlapAction(() => OnClose(SettingViewGameObject), 1f);
        RankingViewBackButton.OnClickResistOverlapAction(() => OnClose(RankingViewGameObject), 1f);

        // The 1.5 (weak element) and 0.5 (resisted element) multipliers are literals here, shown
        // in yellow through rich-text color tags on two lines.
        ElementHelpLabel.text = string.Format("※弱点属性を攻撃すると通常の <color=yellow>{0}</color> 倍のダメージ{1}※苦手属性を攻撃すると通常の <color=yellow>{2}</color> 倍のダメージ"
            , 1.5, Environment.NewLine, 0.5);
    }

    private void OnClick(GameObject viewGameObject)
    {
        // This is a toggle, not a plain show: pressing the open button while its view is already
        // visible hides it.
        viewGameObject.SetActive(!viewGameObject.activeSelf);

        // The branch tests the state after the toggle. When the view was just hidden, the
        // menu-controller action is added; when it was just shown, an action that calls OnClick on
        // the same view is added, and running it would hide the view again.
        if (!viewGameObject.activeSelf)
        {
            GlobalSceneHistory.AddAction(() =>
            {
                SingletonMonoBehaviour<UIRootManager>.Instance.UiMenuController.OnClick();
            });
        }
        else
        {
            GlobalSceneHistory.AddAction(() => OnClick(viewGameObject));
        }
    }

    private void OnClose(GameObject viewGameObject)
    {
        viewGameObject.SetActive(false);
        // DeleteLatestHistory runs before AddAction, so the entry removed is whatever was latest
        // before this close, not the menu-controller action added on the next line.
        GlobalSceneHistory.DeleteLatestHistory();
        GlobalSceneHistory.AddAction(() =>
        {
            SingletonMonoBehaviour<UIRootManager>.Instance.UiMenuController.OnClick();
        });
    }
}
