/*
 * Lets the user pick quest tickets to offer in a trade, in the same way as the evolution item
 * page. Start wires the buttons and calls GetUserEquipQuestTicket. OnSuccess builds a vertical
 * scroll view from the returned array, and OnFail passes the error to ApiUtil.OnFail with
 * GetUserEquipQuestTicket as the retry action. Selections are held in
 * QuestTicketSelectListManager. Confirm, which is static, reads them, stores them in
 * UITradeManager's TradeItem as quest tickets and sends it through TradePhotonEvents. Reset clears
 * the selection.
 */
using System;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Components.TradeSceneName.PhotonVersion;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Trade;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto;
using Burst.Shared.Dto.User;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public partial class UITradeQuestTicketController : UITradeAbstractController 
{
    public UIScrollViewController UIScrollViewController;
    public GameObject QuestTicketListPrefab;

    public Button ConfirmButton;
    public Button ResetButton;

    public override UITradeAbstractController CurrentController
    {
        get { return this; }
    }
    
    public override UITradeAbstractController PreviousController
    {
        get { return SingletonMonoBehaviour<UITradeManager>.Instance.UITradeSelectItemTypeController; }
    }
    
    public override UITradeAbstractController NextController
    {
        get { return SingletonMonoBehaviour<UITradeManager>.Instance.UITradeConfirmController; }
    }

    public override string Title
    {
        get { return string.Format("トレードする{0}の選択", "勇気の証"); }
    }

    public override UnityAction TitleBackButtonAction
    {
        get { return SingletonMonoBehaviour<UITradeManager>.Instance.OnCancelSelectItem; }
    }

    private void Start()
    {
        ConfirmButton.OnClickResistOverlapAction(() =>
        {
            // The number of selected tickets is checked first, so Confirm runs only when TradeUtil
            // accepts that number.
            if (!TradeUtil.ExistsSelectItem(SingletonMonoBehaviour<QuestTicketSelectListManager>.Instance.SelectedEquipTickets.Count))
                return;
            Confirm();
        });
        ResetButton.OnClickResistOverlapAction(Reset);
        GetUserEquipQuestTicket();
    }

    private void OnSuccess(UserEquipQuestTicketListDto[] data)
    {
        // An empty array builds no scroll view.
        if (!data.Any())
            return;
        StartCoroutine(UIScrollViewController.CreateScrollView(data, QuestTicketListPrefab, SetDataToScrollView,
            ScrollViewType.Vertical));
    }

    private void SetDataToScrollView(GameObject targetObj, UserEquipQuestTicketListDto data, int index)
    {
        var component = targetObj.GetComponent<QuestTicketListPrefabController>();
        // Each row's Set runs as a coroutine on this controller, so it stops if this object is
        // disabled or destroyed.
        StartCoroutine(component.Set(data));
    }

    private static void Confirm()
    {
        // The type is set before the list, so the TradeItem that goes out is already marked as
        // quest tickets.
        SingletonMonoBehaviour<UITradeManager>.Instance.TradeItem.TradeItemType = TradeItemType.QuestTicket;
        // Entries are grouped by ticket Id, and ItemCount becomes the number of selected entries
        // with that Id. The stored ItemCount is not used. For example, Ids 3, 3 and 3 give a
        // single {3, 3}.
        var dto =
            SingletonMonoBehaviour<QuestTicketSelectListManager>.Instance.SelectedEquipTickets.Select(
                x => new {x.UserEquipQuestTicket.QuestTicketMaster.Id, x.UserEquipQuestTicket.ItemCount})
                .GroupBy(x => x.Id)
                .Select(x => new {Id = x.Key, ItemCount = x.Count()})
                .ToArray();
        SingletonMonoBehaviour<UITradeManager>.Instance.TradeItem.TradeQuestTickets =
            dto.Select(x => new TradeQuestTicketDto {Id = x.Id, ItemCount = x.ItemCount}).ToArray();
        TradePhotonEvents.SetTradeItem(SingletonMonoBehaviour<UITradeManager>.Instance.TradeItem);
    }

    private static void Reset()
    {
        SingletonMonoBehaviour<QuestTicketSelectListManager>.Instance.Reset();
    }
    #region API
    private void OnFail(Exception ex)
    {
        ApiUtil.OnFail(ex, GetUserEquipQuestTicket, false, false, null, null);
    }
    #endregion
}
