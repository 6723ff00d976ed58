/*
 * Lets the user pick evolution items to offer in a trade. Start wires the buttons and calls
 * GetUserEquipEvolutionItem. OnSuccess turns the returned array into a vertical scroll view, and
 * OnFail hands the error to ApiUtil.OnFail with GetUserEquipEvolutionItem as the retry action.
 * Selections are held in EvolutionItemSelectListManager. Confirm converts them into the shared
 * TradeItem on UITradeManager and sends it through TradePhotonEvents. Reset clears the selection.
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
using Random = UnityEngine.Random;

public partial class UITradeEvolutionItemController : UITradeAbstractController
{
    public UIScrollViewController UIScrollViewController;
    public GameObject EvolutionItemListPrefab;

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
        get { return "トレードする進化アイテムの選択"; }
    }

    public override UnityAction TitleBackButtonAction
    {
        get { return SingletonMonoBehaviour<UITradeManager>.Instance.OnCancelSelectItem; }
    }

    private void Start()
    {
        ConfirmButton.OnClickResistOverlapAction(() =>
        {
            // The selection count is checked first, so Confirm runs only when TradeUtil accepts
            // the number of selected entries.
            if (!TradeUtil.ExistsSelectItem(SingletonMonoBehaviour<EvolutionItemSelectListManager>.Instance.SelectedEvolutionItems.Count))
                return;
            Confirm();
        });
        ResetButton.OnClickResistOverlapAction(Reset);
        GetUserEquipEvolutionItem();
    }

    private void OnSuccess(UserEquipEvolutionItemListDto[] data)
    {
        // An empty result builds no scroll view, leaving the list blank.
        if (!data.Any())
            return;
        StartCoroutine(UIScrollViewController.CreateScrollView(data, EvolutionItemListPrefab, SetDataToScrollView,
            ScrollViewType.Vertical));
    }

    private void SetDataToScrollView(GameObject targetObj, UserEquipEvolutionItemListDto data, int index)
    {
        var component = targetObj.GetComponent<EvolutionItemListPrefabController>();
        StartCoroutine(component.Set(data, true, true));
    }

    internal void Confirm()
    {
        // The type is set before the list and the send, so the TradeItem that goes out is already
        // marked as evolution items.
        SingletonMonoBehaviour<UITradeManager>.Instance.TradeItem.TradeItemType = TradeItemType.EvolutionItem;
        // The count per Id is the number of selected entries with that Id, and each entry's
        // ItemCount is ignored. For example, selected entries with Ids 5, 5 and 7 give {5, 2} and
        // {7, 1}.
        var dto =
            SingletonMonoBehaviour<EvolutionItemSelectListManager>.Instance.SelectedEvolutionItems.Select(
                x => new {x.UserEquipEvolutionItem.EvolutionItemMaster.Id, x.UserEquipEvolutionItem.ItemCount})
                .GroupBy(x => x.Id)
                .Select(x => new {Id = x.Key, ItemCount = x.Count()})
                .ToArray();
        SingletonMonoBehaviour<UITradeManager>.Instance.TradeItem.TradeEvolutionItems =
            dto.Select(x => new TradeEvolutionItemDto {Id = x.Id, ItemCount = x.ItemCount}).ToArray();
        TradePhotonEvents.SetTradeItem(SingletonMonoBehaviour<UITradeManager>.Instance.TradeItem);
    }
    private static void Reset()
    {
        SingletonMonoBehaviour<EvolutionItemSelectListManager>.Instance.Reset();
    }
    #region API
    private void OnFail(Exception ex)
    {
        ApiUtil.OnFail(ex, GetUserEquipEvolutionItem, false, false, null, null);
    }
    #endregion
}
