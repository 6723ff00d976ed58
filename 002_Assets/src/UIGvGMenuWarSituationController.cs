/*
 * Shows the player's team's sanctuary with its first-round and second-round results, and goes back
 * to the top panel. While GvG is open it reads the current team data and the matching first-stage
 * master; otherwise it reads the previous event's team data and first-stage master. All three
 * prefab controllers are filled once, in Start.
 */
using System.Linq;
using Assets.Scripts.Components.Common;
using UnityEngine;
using UnityEngine.Events;

public class UIGvGMenuWarSituationController : UIAbstractGvGTopController
{
    //--------------------
    // Field visible in UI
    //--------------------
    public GvGSanctuarySelectPrefabController GvGSanctuarySelectPrefabController;

    public GvGWarSituationPrefabController FirstRoundGvGWarSituationPrefabController;

    public GvGWarSituationPrefabController SecondRoundGvGWarSituationPrefabController;
    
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
            return UIGvGTopManager.Instance.IsOpenGvG ? "現在の戦況" : "前回の戦績";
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
        // This view only displays the sanctuary; the select card is made non-clickable.
        this.GvGSanctuarySelectPrefabController.SetButtonInteractable(false);

        Burst.Shared.Dto.GvG.TeamGvGDto target;
        Burst.Shared.Dto.GvG.GvGFirstStageMasterDto gvgFirstStageMasterDto;
        if (UIGvGTopManager.Instance.IsOpenGvG == false)
        {
            target = UIGvGTopManager.Instance.TopDto.PreviousTeamGvGDto;
            gvgFirstStageMasterDto = UIGvGTopManager.Instance.TopDto.PreviousGvGFirstStageMasterDto;
        }
        else
        {
            target = UIGvGTopManager.Instance.TopDto.TeamGvGDto;
            // FirstOrDefault leaves the master null when no first-stage master matches the team's
            // sanctuary, and that null is passed straight to the card.
            gvgFirstStageMasterDto = UIGvGTopManager.Instance.TopDto.GvGFirstStageMasterDtos.FirstOrDefault(x => x.SanctuaryType == UIGvGTopManager.Instance.TopDto.TeamGvGDto.SanctuaryType);
        }

        var prefabController = this.GvGSanctuarySelectPrefabController;
        // First throws if TopDto has no team info for the target sanctuary, so that entry must
        // exist even when the previous event's data is shown.
        var inFirstRound = UIGvGTopManager.Instance.TopDto.GvGTeamInfoDtos.First(x => x.SanctuaryType == target.SanctuaryType);
        // The card is shown unselected and with no entry end date.
        prefabController.Set(target.SanctuaryType, gvgFirstStageMasterDto, false, null);

        // A missing entry count is shown as 0.
        this.FirstRoundGvGWarSituationPrefabController.SetFirstRound(target, inFirstRound.EntryTeamCountInFirstRound == null ? 0 : inFirstRound.EntryTeamCountInFirstRound.Value);
        this.SecondRoundGvGWarSituationPrefabController.SetSecondRound(target, UIGvGTopManager.Instance.TopDto.GvGStatus);
    }
}
