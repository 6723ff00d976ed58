/*
 * Lists the raid stages a host can pick from. On Start it groups the manager's raid master entries
 * by stage id and hands the groups to the scroll view, which instantiates one large button per
 * group and calls back to fill it. Start also shows the user's tickets once. The navigation
 * properties place this panel between the raid mode panel and the host middle panel, and the back
 * action goes through the manager's OnGoBack.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Raid;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Guild
/// Assets/Scripts/Sources/View/UI/Display/GuildRaid/Host/UIRaidHostLargeController.cs
/// </summary>
public class UIRaidHostLargeController : UIAbstractRaidModeController
{
    public UIScrollViewController ScrollView;
    public GameObject RaidLargeBtnPrefab;
    public RaidTicketPrefabController TicketPrefabController;

    public override string Title
    {
        get { return "レイドクエスト（ホスト）"; }
    }

    public override string SubTitle
    {
        get { return string.Empty; }
    }

    public override UIAbstractRaidModeController NextController
    {
        get { return SingletonMonoBehaviour<UIRaidModeManager>.Instance.RaidHostMiddlePanel; }
    }

    public override UIAbstractRaidModeController PreviousController
    {
        get { return SingletonMonoBehaviour<UIRaidModeManager>.Instance.RaidModePanel; }
    }

    public override UnityEngine.Events.UnityAction BackButtonAction
    {
        get { return () => { SingletonMonoBehaviour<UIRaidModeManager>.Instance.OnGoBack(this); }; }
    }

    public override UIRaidModeManager.RaidDisplay CurrentDisplay
    {
        get { return UIRaidModeManager.RaidDisplay.RaidHostLarge; }
    }

    public override Voice[] CurrentVoice
    {
        get { return new[] {Voice.ステージタイトルをタップしてください}; }
    }

    private void Start()
    {
        // Grouping by StageId yields one row per stage; for example, entries with stage ids 3, 3,
        // 5 give two rows, and the first row holds both stage-3 quests.
        var groupDtos = SingletonMonoBehaviour<UIRaidModeManager>.Instance.RaidMasterList.GroupBy(x => x.StageId);
        StartCoroutine(ScrollView.CreateScrollView(groupDtos, RaidLargeBtnPrefab, SetDataToScrollView, ScrollViewType.Vertical));

        // This runs only in Start, so the ticket counts shown here are not refreshed when the
        // panel is re-enabled.
        TicketPrefabController.SetData(SingletonMonoBehaviour<UIRaidModeManager>.Instance.UserTicketList);
    }

    /// <summary>
    /// ScrollViewにデータ挿入
    /// </summary>
    /// <param name="targetObj">対象オブジェクト</param>
    /// <param name="masterDto">挿入する値</param>
    private static void SetDataToScrollView(GameObject targetObj, IEnumerable<RaidQuestMasterDto> masterDto, int index)
    {
        // The scroll view calls this for each row it instantiates; the index is ignored, and the
        // row's controller gets the whole stage group as an array.
        var largePrefabController = targetObj.GetComponentInChildren<RaidLargePrefabController>();
        largePrefabController.SetLargeData(masterDto.ToArray());
    }
}
