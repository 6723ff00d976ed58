/*
 * Fetches the party item list once when the screen starts and shows it in a single scroll view,
 * with three tab buttons that switch between evolution items, sanctuary evolution items and plus
 * items. The response is kept in Items, and every tab reads from it rather than calling the server
 * again. Each tab click clears the scroll view, rebuilds it from the matching list, and calls
 * SwitchButton to highlight that tab. The tabs are wired only after the data arrives, and the
 * first view shown is the evolution list.
 */
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Utility;
using System;
using System.Collections;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Burst.Shared.Dto.Party;
using System.Collections.Generic;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.User;
using Assets.Scripts.Extensions;

public class UIPartyItemManager : SingletonMonoBehaviour<UIPartyItemManager>
{
    public Button EvolutionItemButton;
    public Image EvolutionItemButtonImage;
    public Text EvolutionItemButtonText;
    public Button SanctuaryEvolutionItemButton;
    public Image SanctuaryEvolutionItemButtonImage;
    public Text SanctuaryEvolutionItemButtonText;
    public Button PlusItemButton;
    public Image PlusItemButtonImage;
    public Text PlusItemButtonText;
    public Sprite ButtonOnImage;
    public Sprite ButtonOffImage;

    public GameObject EvolutionItemListPrefab;
    public GameObject PlusItemListPrefab;

    public UIScrollViewController UIScrollViewController;

    public PartyItemDto Items { get; set; }
    private bool _isIdle;

    private void Start()
    {
        _isIdle = true;
        RequestApi();
    }

    /// <summary>
    /// On failure, RequestApi itself is passed to ApiUtil.OnFail so the failure handler has a way
    /// to issue the same request again.
    /// </summary>
    private void RequestApi()
    {
        ObservableAPI.GetApiAsync<PartyItemDto>("api/PartyApi/GetItemList")
            .Subscribe(x => StartCoroutine(OnSuccess(x)),
                (ex) => ApiUtil.OnFail(ex, RequestApi));
    }

    /// <summary>
    /// Stores the response before registering the click handlers, because every handler reads its
    /// list from Items.
    /// </summary>
    private IEnumerator OnSuccess(PartyItemDto data)
    {
        Items = data;

        // Each handler starts the rebuild coroutine first, then switches the highlight. The
        // coroutine runs only until its first yield, so the tab highlight changes before the list
        // has finished building.
        EvolutionItemButton.OnClickResistOverlapAction(delegate
        {
            StartCoroutine(CreateScrollViewEvolutionItem(EvolutionItemCategory.進化アイテム));
            SwitchButton(ButtonType.Evolution);
        });
        SanctuaryEvolutionItemButton.OnClickResistOverlapAction(delegate
        {
            StartCoroutine(CreateScrollViewEvolutionItem(EvolutionItemCategory.聖域アイテム));
            SwitchButton(ButtonType.SanctuaryEvolution);
        });
        PlusItemButton.OnClickResistOverlapAction(delegate
        {
            StartCoroutine(CreateScrollViewPlusItem());
            SwitchButton(ButtonType.PlusItem);
        });

        // default
        SwitchButton(ButtonType.Evolution);
        // The first build skips the page title and ClearContents that the tab path performs. The
        // scene is shown only after this list has been created.
        yield return StartCoroutine(UIScrollViewController.CreateScrollView<UserEquipEvolutionItemListDto>(Items.UserEquipEvolutionItemList, EvolutionItemListPrefab, SetDataToScrollView, ScrollViewType.Vertical));
        yield return StartCoroutine(GlobalNavigatorController.Instance.ShowScene());
    }

    /// <summary>
    /// The same coroutine serves two tabs. The category picks both the page title and the source
    /// list: 進化アイテム uses UserEquipEvolutionItemList, and any other value uses
    /// UserEquipSanctuaryEvolutionList.
    /// </summary>
    private IEnumerator CreateScrollViewEvolutionItem(EvolutionItemCategory category)
    {
        GlobalNavigatorSettings.Instance.PageTitle = category == EvolutionItemCategory.進化アイテム
            ? "進化アイテム一覧"
            : "聖域進化アイテム一覧";
        yield return StartCoroutine(GlobalNavigatorController.Instance.SetTitle());
        // The old rows are cleared only after the title update has finished, so the previous list
        // stays visible while the title changes.
        UIScrollViewController.ClearContents();
        yield return StartCoroutine(UIScrollViewController.CreateScrollView<UserEquipEvolutionItemListDto>(
                category == EvolutionItemCategory.進化アイテム ? Items.UserEquipEvolutionItemList : Items.UserEquipSanctuaryEvolutionList,
                EvolutionItemListPrefab, SetDataToScrollView, ScrollViewType.Vertical));
        // Set back to true only once the new list has been fully created.
        _isIdle = true;
    }

    /// <summary>
    /// This overload and the one taking UserEquipPlusItemListDto are chosen by the generic type
    /// given to CreateScrollView, since the method group resolves to the overload that matches that
    /// delegate's item type.
    /// </summary>
    private void SetDataToScrollView(GameObject targetObj, UserEquipEvolutionItemListDto data, int index)
    {
        EvolutionItemListPrefabController controller = targetObj.GetComponent<EvolutionItemListPrefabController>();
        // The row fills itself in its own coroutine, started on this manager, so the scroll view
        // does not wait for it.
        StartCoroutine(controller.Set(data));
    }

    private IEnumerator CreateScrollViewPlusItem()
    {
        GlobalNavigatorSettings.Instance.PageTitle = "強化アイテム一覧";
        yield return StartCoroutine(GlobalNavigatorController.Instance.SetTitle());
        UIScrollViewController.ClearContents();
        yield return StartCoroutine(UIScrollViewController.CreateScrollView<UserEquipPlusItemListDto>(Items.UserEquipPlusItemList, PlusItemListPrefab, SetDataToScrollView, ScrollViewType.Vertical));
        _isIdle = true;
    }

    private void SetDataToScrollView(GameObject targetObj, UserEquipPlusItemListDto data, int index)
    {
        PlusItemListPrefabController controller = targetObj.GetComponent<PlusItemListPrefabController>();
        StartCoroutine(controller.Set(data));
    }

    /// <summary>
    /// Exactly one tab gets ButtonOnImage with black text, and the other two get ButtonOffImage
    /// with yellow text. For example, PlusItem turns on only PlusItemButtonImage and sets
    /// PlusItemButtonText to black.
    /// </summary>
    void SwitchButton(ButtonType currentButton)
    {
        switch (currentButton)
        {
            case ButtonType.Evolution:
                EvolutionItemButtonImage.sprite = ButtonOnImage;
                EvolutionItemButtonText.color = Color.black;
                SanctuaryEvolutionItemButtonImage.sprite = ButtonOffImage;
                SanctuaryEvolutionItemButtonText.color = Color.yellow;
                PlusItemButtonImage.sprite = ButtonOffImage;
                PlusItemButtonText.color = Color.yellow;
                break;
            case ButtonType.SanctuaryEvolution:
                EvolutionItemButtonImage.sprite = ButtonOffImage;
                EvolutionItemButtonText.color = Color.yellow;
                SanctuaryEvolutionItemButtonImage.sprite = ButtonOnImage;
                SanctuaryEvolutionItemButtonText.color = Color.black;
                PlusItemButtonImage.sprite = ButtonOffImage;
                PlusItemButtonText.color = Color.yellow;
                break;
            case ButtonType.PlusItem:
                EvolutionItemButtonImage.sprite = ButtonOffImage;
                EvolutionItemButtonText.color = Color.yellow;
                SanctuaryEvolutionItemButtonImage.sprite = ButtonOffImage;
                SanctuaryEvolutionItemButtonText.color = Color.yellow;
                PlusItemButtonImage.sprite = ButtonOnImage;
                PlusItemButtonText.color = Color.black;
                break;
        }
    }

    /// <summary>
    /// Used only to pick which tab SwitchButton highlights. It is separate from the
    /// EvolutionItemCategory that selects the data.
    /// </summary>
    private enum ButtonType
    {
        Evolution,
        SanctuaryEvolution,
        PlusItem
    }
}
