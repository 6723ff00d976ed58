/*
 * Lets the player pick a sanctuary to challenge by showing one select card per sanctuary in
 * UIGvGTopManager.DisplayTypes, and goes back to the top panel. Each card gets its first-stage
 * master, whether it is the team's current sanctuary, and the next event's first entry end date.
 * Cards are built once, in Start.
 */
using System.Linq;
using Assets.Scripts.Components.Common;
using UnityEngine;
using UnityEngine.Events;

public class UIGvGSanctuarySelectController : UIAbstractGvGTopController
{
    //--------------------
    // Field visible in UI
    //--------------------
    public GameObject GvGSanctuarySelectPrefab;
    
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
            return "挑戦する聖域を選択";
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
        foreach (var sanctuaryType in UIGvGTopManager.DisplayTypes)
        {
            var obj = (GameObject)Instantiate(GvGSanctuarySelectPrefab, Vector3.zero, Quaternion.identity);
            obj.transform.SetParent(this.gameObject.transform, false);
            var prefabController = obj.GetComponent<GvGSanctuarySelectPrefabController>();
            // Marks as selected the card for the sanctuary the team is currently registered in, so
            // at most one card is highlighted.
            var isSelected = UIGvGTopManager.Instance.TopDto.TeamGvGDto.SanctuaryType == sanctuaryType;
            // The master argument is null when no first-stage master exists for this sanctuary.
            prefabController.Set(
                sanctuaryType, 
                UIGvGTopManager.Instance.TopDto.GvGFirstStageMasterDtos
                    .FirstOrDefault(x => x.SanctuaryType == sanctuaryType), 
                isSelected, 
                UIGvGTopManager.Instance.TopDto.NextGvGMasterDto.FirstEntryEndDate);
        }
    }
}
