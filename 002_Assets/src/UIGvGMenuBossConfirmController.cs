/*
 * Shows a horizontal scroll view with one character image per sanctuary in
 * UIGvGTopManager.DisplayTypes, and goes back to the top panel. Start builds the items once, with
 * SetDataToScrollView as the per-item callback. OnEnable puts the list back at its start position
 * when the panel is shown again.
 */
using System.Collections;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using static Burst.Shared.Common.AppCode;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// 聖域キャラ確認画面
/// </summary>
public class UIGvGMenuBossConfirmController : UIAbstractGvGTopController
{
    //--------------------
    // Field visible in UI
    //--------------------
    public UIScrollViewController UIScrollViewController;

    public Text SanctuaryText;

    public Text DescriptionText;

    public GameObject GvGBossImagePrefab;

    //----------
    // Public 
    //----------
    /// <summary>
    /// ヘッダータイトル
    /// </summary>
    public override string Title
    {
        get
        {
            return "聖域出現キャラ";
        }
    }

    /// <summary>
    /// ヘッダータイトル
    /// </summary>
    public override string SubTitle
    {
        get
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// 次へ進むパネルはない
    /// </summary>
    public override UIAbstractGvGTopController NextController
    {
        get { return null; }
    }

    /// <summary>
    /// 前のパネル
    /// </summary>
    public override UIAbstractGvGTopController PreviousController
    {
        get
        {
            return UIGvGTopManager.Instance.TopController;
        }
    }

    /// <summary>
    /// 戻るボタンアクション
    /// </summary>
    public override UnityAction BackButtonAction
    {
        get { return () => { UIGvGTopManager.Instance.OnGoBackPanel(this); }; }
    }

    //---------
    // Private
    //---------
    private void OnEnable()
    {
        // On the first enable Start has not yet built the items, so the reset only applies on
        // later visits once content exists.
        if (UIScrollViewController.ContentCount != 0)
        {
            UIScrollViewController.ResetPosition();
        }

        UIScrollViewController.SetActiveScrollView(true);

        // The base class's own enable handling still has to run after the scroll view is prepared.
        base.OnEnable();
    }

    private IEnumerator Start()
    {
        yield return StartCoroutine(UIScrollViewController.CreateScrollView(UIGvGTopManager.DisplayTypes, this.GvGBossImagePrefab, SetDataToScrollView, ScrollViewType.Horizontal, null, null));
    }

    /// <summary>
    /// Called by CreateScrollView once per sanctuary type; the index argument is not used because
    /// the type alone selects the image.
    /// </summary>
    private static void SetDataToScrollView(GameObject targetObj, GvGSanctuaryType type, int index)
    {
        var prerfabController = targetObj.GetComponent<GvGBossImagePrefabController>();
        prerfabController.SetImage(type);
    }
}
