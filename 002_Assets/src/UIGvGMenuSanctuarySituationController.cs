/*
 * Shows one situation card per sanctuary in UIGvGTopManager.DisplayTypes, each filled from
 * UIGvGTopManager's TopDto, and goes back to the top panel. The header switches between a live
 * war-situation title and an occupying-teams title depending on whether GvG is open.
 */
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using static Burst.Shared.Common.AppCode;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIGvGMenuSanctuarySituationController : UIAbstractGvGTopController
{
    //--------------------
    // Field visible in UI
    //--------------------
    public GameObject GvGSanctuarySituationPrefab;
    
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
            return UIGvGTopManager.Instance.IsOpenGvG ? "各聖域の戦況" : "聖域占有中のチーム";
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
    private void Start()
    {
        // Cards are created only in Start, which Unity runs once per component, so reopening the
        // panel reuses the same cards without refreshing their data.
        foreach (var sanctuaryType in UIGvGTopManager.DisplayTypes)
        {
            var obj = (GameObject)Instantiate(GvGSanctuarySituationPrefab, Vector3.zero, Quaternion.identity);
            // Passing false keeps the prefab's local layout values instead of keeping its world
            // position under the new parent.
            obj.transform.SetParent(this.gameObject.transform, false);
            var prefabController = obj.GetComponent<GvGSanctuarySituationPrefabController>();
            prefabController.Set(sanctuaryType, UIGvGTopManager.Instance.TopDto);
        }
    }
}
