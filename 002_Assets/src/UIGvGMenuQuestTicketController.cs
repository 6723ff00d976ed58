/*
 * Lists every quest ticket type held by anyone on the player's team, in a vertical scroll view,
 * and goes back to the top panel. Start gathers the tickets from all members' data in TopDto,
 * reduces them to distinct masters, and builds the list once. The per-row callback passes each
 * ticket master together with the full member list to the row prefab.
 */
using System.Collections;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Burst.Shared.Dto.Item;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// 所有クエスト証 確認画面
/// </summary>
public class UIGvGMenuQuestTicketController : UIAbstractGvGTopController
{
    //--------------------
    // Field visible in UI
    //--------------------
    public UIScrollViewController UIScrollViewController;

    public GameObject GvGQuestTicketPrefab;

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
            return "チームの証所持状況";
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

    //--------
    // Private
    //--------
    private IEnumerator Start()
    {
        // Tickets from all members are flattened and mapped to their master, and the Distinct
        // overload keyed on Id leaves one entry per ticket type even when several members hold the
        // same one.
        var ticketList = UIGvGTopManager.Instance.TopDto.TeamGvGDto.UserGvGDtos.SelectMany(x => x.QuestTicketDtos).Select(x => x.QuestTicketMaster).Distinct(x => x.Id).ToArray();
        yield return StartCoroutine(UIScrollViewController.CreateScrollView(ticketList, GvGQuestTicketPrefab, SetDataToScrollView, ScrollViewType.Vertical, null, null));
    }

    /// <summary>
    /// データの設定
    /// </summary>
    /// <param name="targetObj"></param>
    /// <param name="master"></param>
    /// <param name="index"></param>
    private void SetDataToScrollView(GameObject targetObj, QuestTicketMasterDto master, int index)
    {
        var prerfabController = targetObj.GetComponent<GvGQuestTicketPrerfabController>();
        // Each row receives the whole member list with the master, not only the member who
        // supplied the ticket.
        prerfabController.Set(master, UIGvGTopManager.Instance.TopDto.TeamGvGDto.UserGvGDtos);
    }
}
