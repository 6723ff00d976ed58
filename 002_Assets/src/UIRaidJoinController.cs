/*
 * Lets a player find other players' raid rooms to join. On each enable it passes the search
 * panel's current parameters to GetRaidBattleList. The success handler stores the returned battle
 * list, toggles the empty image, rebuilds the room buttons, and ends the global loading indicator
 * after a fixed delay. The search panel's Execute button is shared: the panel's own handler
 * updates its summary and hides it, while the handler registered here runs the search.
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
using UnityEngine.UI;

/// <summary>
/// Guild
/// Assets/Scripts/Sources/View/UI/Display/GuildRaid/Host/UIRaidJoinController.cs
/// </summary>
public partial class UIRaidJoinController : UIAbstractRaidModeController
{
    public UIRaidJoinSearchController SearchController;

    public Button RecruitSearchButton;
    public GameObject EmptyImage;
    public UIScrollViewController ScrollView;
    public GameObject RaidJoinBtnPrefab;
    public RectTransform ContenTransform;
    public RaidTicketPrefabController TicketPrefabController;
    public Button ResearchButton;

    public override string Title
    {
        get { return "レイドクエスト（乱入）"; }
    }

    public override string SubTitle
    {
        get { return string.Empty; }
    }

    public override UIAbstractRaidModeController NextController
    {
        // Joining leads to the same friend panel that the host flow reaches after choosing a
        // difficulty.
        get { return SingletonMonoBehaviour<UIRaidModeManager>.Instance.RaidHostFriendPanel; }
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
        get { return UIRaidModeManager.RaidDisplay.RaidJoinSelect; }
    }

    public override Voice[] CurrentVoice
    {
        get { return new[] {Voice.乱入したいレイドクエストを選択しましょう, Voice.乱入の場合の消費アイテム数は通常の半分となります}; }
    }

    /// <summary>
    /// Row controllers added by SetDataToScrollView; CreateButton destroys them before building new
    /// rows.
    /// </summary>
    private readonly List<RaidJoinPrefabController> _controllers = new List<RaidJoinPrefabController>();

    private UserRaidBattleDto[] RaidBattleList { get; set; }

    private void Awake()
    {
        // Set in Awake rather than OnEnable, so the ticket display is filled once per object.
        TicketPrefabController.SetData(SingletonMonoBehaviour<UIRaidModeManager>.Instance.UserTicketList);
        // All three buttons are wired once here; Research and the search panel's Execute both lead
        // to the same OnClickSearch.
        RecruitSearchButton.OnClickResistOverlapAction(OnClickRecruitSearch, 2f);
        ResearchButton.OnClickResistOverlapAction(OnClickSearch, 2f);
        SearchController.ExecuteButton.OnClickResistOverlapAction(OnClickSearch, 2f);
    }

    private void OnEnable()
    {
        base.OnEnable();

        // Every enable repeats the search with whatever filter the search panel currently holds.
        OnClickSearch();
    }

    /// <summary>
    /// ボタンのステータスを全て崩す
    /// </summary>
    public IEnumerator CreateButton()
    {
        // Old rows are removed even when the new list is empty, so a search with no results leaves
        // only the empty image.
        _controllers.ForEach(x => x.PrefabDestroy());
        _controllers.Clear();

        yield return new WaitForEndOfFrame();

        if (RaidBattleList != null && RaidBattleList.Any())
        {
            // The scroll view build runs as its own coroutine and is not awaited, so CreateButton
            // can finish before the rows exist.
            StartCoroutine(ScrollView.CreateScrollView(RaidBattleList, RaidJoinBtnPrefab, SetDataToScrollView, ScrollViewType.Vertical));
        }
    }

    private void SetDataToScrollView(GameObject targetObj, UserRaidBattleDto battleDto, int index)
    {
        var largePrefabController = targetObj.GetComponentInChildren<RaidJoinPrefabController>();
        largePrefabController.SetData(battleDto);
        _controllers.Add(largePrefabController);
    }

    /// <summary>
    /// 部屋のリクルート条件を指定するためのパネル
    /// </summary>
    public void OnClickRecruitSearch()
    {
        SearchController.gameObject.SetActive(true);
    }


    public void OnClickSearch()
    {
        var parameter = SearchController.CreateRecruitParameter();
        GetRaidBattleList(parameter);
    }

    private void OnSuccessRaidJoin(RaidBattleJoinDto data)
    {
        RaidBattleList = data.RaidBattleList;

        // A null list and an empty array both count as no results.
        EmptyImage.SetActive(RaidBattleList == null || !RaidBattleList.Any());

        var enumerator = CreateButton();

        // The loading indicator ends only through this callback, 1.8 seconds into the wait that
        // runs alongside the button coroutine, whether or not any rows were built.
        var wait = this.WaitCoroutine(new WaitForSeconds(1.8f), () => { SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading(); });

        this.StartCoroutineContinue(new[] { enumerator, wait });
    }
}
