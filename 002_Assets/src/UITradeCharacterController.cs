/*
 * Lets the user pick characters to offer in a trade and hands the pick to the partner side. Each
 * time the panel is shown, it recomputes which owned characters are tradable, sizes the pager and
 * rebuilds the scroll view as a flat paged list or as groups, depending on the current sort
 * display. CharacterIconManager holds the shared selection, which each icon reflects as a number
 * when built. The confirm button copies that selection into UITradeManager.TradeItem and passes it
 * to TradePhotonEvents.
 */
using Assets.Scripts.Components.Common;
using Assets.Scripts.Components.TradeSceneName.PhotonVersion;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Trade;
using Assets.Scripts.Extensions;
using Burst.Shared.Common;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.User;
using System;
using System.Collections;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class UITradeCharacterController : UITradeAbstractController
{
    public CharacterScrollViewPrefabController CharacterScrollView;
    public UIScrollViewController UIScrollViewController;
    public GameObject CharacterIconPrefab;
    public Text StatusText;
    public Button ConfirmButton;
    public Button ResetButton;
    /// <summary>
    /// Owned characters that pass the trade filters, rebuilt by UpdateCanTradeCharacters on every
    /// ResetDisplay.
    /// </summary>
    UserEquipCharacterDto[] _canTradeCharacters;
    /// <summary>
    /// Ids of _canTradeCharacters in the same order. The grouped view receives these rather than
    /// the character objects.
    /// </summary>
    long[] _canTradeEquipIds;

    public override UITradeAbstractController CurrentController
    {
        get { return this; }
    }

    /// <summary>
    /// Neighbouring steps of the trade flow: back leads to item type selection, and forward leads
    /// to trade confirmation.
    /// </summary>
    public override UITradeAbstractController PreviousController
    {
        get { return UITradeManager.Instance.UITradeSelectItemTypeController; }
    }

    public override UITradeAbstractController NextController
    {
        get { return UITradeManager.Instance.UITradeConfirmController; }
    }

    public override string Title
    {
        get { return "トレードするキャラの選択"; }
    }

    public override UnityEngine.Events.UnityAction TitleBackButtonAction
    {
        // The title bar's back button runs UITradeManager.OnCancelSelectItem.
        get { return UITradeManager.Instance.OnCancelSelectItem; }
    }

    /// <summary>
    /// Start runs once per component, whereas OnEnable repeats on every show, so the button
    /// handlers are added a single time.
    /// </summary>
    void Start()
    {
        UITradeManager.Instance.CreateCharacterDetailObject();
        ConfirmButton.OnClickResistOverlapAction(OnConfirmButtonClick);
        ResetButton.OnClickResistOverlapAction(ResetCharacter);
    }

    void OnEnable()
    {
        // Every show rebuilds from page 1 (bySorted true), so deck, lock or sort changes made
        // since the last visit are picked up.
        Init();
        ResetDisplay(true);
    }

    static void SetDataToScrollView(GameObject targetObj, UserEquipCharacterDto data, int index)
    {
        SetCharacterIcon(targetObj, data, index);
    }

    /// <summary>
    /// Builds one group cell: fills the group header, registers it under parentIndex, then
    /// instantiates one child icon per character under the group's icon parent. SetParent with
    /// false keeps the prefab's local layout, and the index returned by AddCharacterIcon becomes
    /// that icon's index.
    /// </summary>
    void SetDataToScrollViewGrouping(GameObject targetObj, CharacterIconGroupingStruct data, int parentIndex)
    {
        var groupTargetController = targetObj.GetComponent<CharacterIconGroupingPrefabController>();
        groupTargetController.Set(data);
        CharacterScrollView.AddCharacterIconParentController(parentIndex, groupTargetController);

        foreach (var character in data.EquipCharacters)
        {
            var characterIcon = (GameObject)Instantiate(CharacterScrollView.CharacterIconPrefab);
            characterIcon.transform.SetParent(groupTargetController.CharacterIconParent, false);
            var childIconIndex = CharacterScrollView.AddCharacterIcon(characterIcon, parentIndex);
            SetCharacterIcon(characterIcon, character, childIconIndex);
        }
    }

    /// <summary>
    /// A click hides the icon's new mark and opens the detail view. When a CharacterIconManager
    /// exists and this character is selected, its 1-based position in SelectedCharacters is shown:
    /// with selection [A, B, C], icon B gets 2.
    /// </summary>
    static void SetCharacterIcon(GameObject characterIcon, UserEquipCharacterDto data, int index = 0)
    {
        var characterIconController = characterIcon.GetComponent<CharacterIconController>();
        characterIconController.Set(data: data,
                                clicked: () => {
            characterIconController.HideNew();
                                    UITradeManager.Instance.SwitchCharacterDetail(true, data);
                                },
                                index: index,
                                showDeckIcon: true);

        if (!SingletonMonoBehaviour<CharacterIconManager>.Instance) return;

        if (SingletonMonoBehaviour<CharacterIconManager>.Instance.SelectedCharacters.Select(x => x.Id).Contains(data.Id))
        {
            var selectedCharacter = SingletonMonoBehaviour<CharacterIconManager>.Instance.SelectedCharacters.First(x => x.Id == data.Id);
            var selectedIndex = SingletonMonoBehaviour<CharacterIconManager>.Instance.SelectedCharacters.IndexOf(selectedCharacter);
            characterIconController.SetSelectIcon(selectedIndex + 1);
        }
    }

    void SetStatusText(int count)
    {
        // Shows the count against a fixed limit of 5, padded with ideographic spaces (U+3000).
        StatusText.text = string.Format("▼\u3000選択数\u3000：\u3000{0}/{1}\u3000▼",
                                    count,
                                    5);
    }

    static void Confirm()
    {
        UITradeManager.Instance.TradeItem.TradeItemType = Burst.Shared.Common.AppCode.TradeItemType.Character;
        // Characters go out in the order they were selected, each reduced to equip id, master id
        // and element.
        UITradeManager.Instance.TradeItem.TradeCharacters = SingletonMonoBehaviour<CharacterIconManager>.Instance.SelectedCharacters.Select(x => new Burst.Shared.Dto.TradeCharacterDto
        {
            EquipId = x.Id,
            CharacterId = x.CharacterMasterDto.Id,
            ElementType = x.CharacterMasterDto.Element,
        }).ToArray();
        TradePhotonEvents.SetTradeItem(UITradeManager.Instance.TradeItem);
    }

    static void ResetCharacter()
    {
        SingletonMonoBehaviour<CharacterIconManager>.Instance.Reset();
    }

    /// <summary>
    /// Paging wraps around: with MaxPage 3, left on page 1 goes to page 3, and right on page 3 goes
    /// back to page 1. Each move rebuilds the whole view.
    /// </summary>
    void MoveLeft()
    {
        UIScrollViewController.CurrentPage = UIScrollViewController.CurrentPage == 1 ?
                                                UIScrollViewController.MaxPage : --UIScrollViewController.CurrentPage;

        ResetDisplay();
    }

    void MoveRight()
    {
        UIScrollViewController.CurrentPage = UIScrollViewController.CurrentPage == UIScrollViewController.MaxPage ?
                                                1 : ++UIScrollViewController.CurrentPage;

        ResetDisplay();
    }

    /// <summary>
    /// The order of steps matters: the contents are cleared and the tradable list recomputed before
    /// MaxPage is derived from it, and the page is settled before Display reads it.
    /// </summary>
    public void ResetDisplay(bool bySorted = false)
    {
        UIScrollViewController.ClearContents();
        UpdateCanTradeCharacters();

        UIScrollViewController.MaxPage = CharacterScrollView.GetMaxPage(_canTradeCharacters);
        // After a sort, when there is only one page, or when the list shrank below the current
        // page, it returns to page 1. Otherwise the current page is kept.
        UIScrollViewController.CurrentPage = UIScrollViewController.MaxPage != 1 && !bySorted && UIScrollViewController.CurrentPage <= UIScrollViewController.MaxPage ? UIScrollViewController.CurrentPage : 1;
        // Example for the page choice above: page 4 with MaxPage now 3 goes to 1, while page 2 of
        // 3 stays 2 unless bySorted is set. Display runs as a coroutine, so the view fills after
        // this method returns.
        StartCoroutine(Display());
    }

    /// <summary>
    /// Waits for the scroll view to be prepared, then builds it one of four ways. Grouped or flat
    /// depends on whether the sort display is a grouping one. With at most one page it uses a plain
    /// vertical view without page buttons; otherwise it uses a pager wired to MoveLeft and
    /// MoveRight.
    /// </summary>
    IEnumerator Display()
    {
        yield return StartCoroutine(CharacterScrollView.PrepareScrollView());
        if (UIScrollViewController.MaxPage <= 1)
        {
            if (ClientConst.GroupingSortDisplays.Contains(SingletonMonoBehaviour<GlobalObject>.Instance.SortDisplayReactiveProperty.Value))
            {
                yield return StartCoroutine(UIScrollViewController.CreateScrollView(
                    source: CharacterScrollView.GetGroupingDataByCurrentPage(UIScrollViewController.CurrentPage, _canTradeEquipIds),
                    prefab: CharacterScrollView.CharacterIconGroupingPrefab,
                    action: SetDataToScrollViewGrouping,
                    typeScrollView: ScrollViewType.Vertical,
                    leftButtonAction: null,
                    rightButtonAction: null));
            }
            else
            {
                // The flat list takes CharacterScrollView.TrimedCharacters, not
                // _canTradeCharacters, paged at 50 per page.
                yield return StartCoroutine(UIScrollViewController.CreateScrollView(
                    source: CharacterScrollView.TrimedCharacters.Paginate(50, UIScrollViewController.CurrentPage),
                    prefab: CharacterScrollView.CharacterIconPrefab,
                    action: SetDataToScrollView,
                    typeScrollView: ScrollViewType.Vertical,
                    leftButtonAction: null,
                    rightButtonAction: null));
            }
        }
        else
        {
            if (ClientConst.GroupingSortDisplays.Contains(SingletonMonoBehaviour<GlobalObject>.Instance.SortDisplayReactiveProperty.Value))
            {
                yield return StartCoroutine(UIScrollViewController.CreateScrollView(
                    source: CharacterScrollView.GetGroupingDataByCurrentPage(UIScrollViewController.CurrentPage, _canTradeEquipIds),
                    prefab: CharacterScrollView.CharacterIconGroupingPrefab,
                    action: SetDataToScrollViewGrouping,
                    typeScrollView: ScrollViewType.VerticalPager,
                    leftButtonAction: MoveLeft,
                    rightButtonAction: MoveRight));
            }
            else
            {
                yield return StartCoroutine(UIScrollViewController.CreateScrollView(
                    source: CharacterScrollView.TrimedCharacters.Paginate(50, UIScrollViewController.CurrentPage),
                    prefab: CharacterScrollView.CharacterIconPrefab,
                    action: SetDataToScrollView,
                    typeScrollView: ScrollViewType.VerticalPager,
                    leftButtonAction: MoveLeft,
                    rightButtonAction: MoveRight));
            }
        }
    }

    /// <summary>
    /// A character is tradable only if it is in no user deck and not in the arena deck, has rarity
    /// below 5, and is not locked. Example: an unlocked rarity 4 character that sits in any deck is
    /// still excluded.
    /// </summary>
    void UpdateCanTradeCharacters()
    {
        var decks = SingletonMonoBehaviour<GlobalObject>.Instance.UserDecks;
        var containedEquipCharacterIds = decks.SelectMany(x => x.UserDeckDetails.Select(y => y.EquipCharacterId)).Distinct().ToList();
        var arenaDeck = SingletonMonoBehaviour<GlobalObject>.Instance.UseArenaDeck;

        // The arena deck or its details may be null. Its empty slots (EquipCharacterId 0) and ids
        // already collected from the other decks are skipped.
        if (arenaDeck != null && arenaDeck.UserDeckDetails != null)
        {
            containedEquipCharacterIds.AddRange(arenaDeck.UserDeckDetails.Where(x => x.EquipCharacterId != 0 && !containedEquipCharacterIds.Contains(x.EquipCharacterId))
                                                                         .Select(x => x.EquipCharacterId)
                                                                         .ToArray());
        }

        _canTradeCharacters = SingletonMonoBehaviour<GlobalObject>.Instance.TrimedByConditionCharacters
                                                                          .Where(x => !containedEquipCharacterIds.Contains(x.Id))
                                                                          .Where(x => x.CharacterMasterDto.Rarity < 5)
                                                                          .Where(x => !x.Lock)
                                                                          .ToArray();
        _canTradeEquipIds = _canTradeCharacters.Select(SelectId).ToArray();
    }

    static void OnNextHandler(Unit unit)
    {
    }

    static void OnErrorHandler(Exception ex)
    {
    }

    static void OnSubscribeErrorHandler(Exception ex)
    {
    }

    static void OnConfirmButtonClick()
    {
        // When TradeUtil.ExistsSelectItem rejects the current selection count, the click does
        // nothing.
        if (!TradeUtil.ExistsSelectItem(SingletonMonoBehaviour<CharacterIconManager>.Instance.SelectedCharacters.Count)) return;
        Confirm();
    }

    /// <summary>
    /// Method-group form of x =&gt; x.Id, used to build _canTradeEquipIds.
    /// </summary>
    static long SelectId(UserEquipCharacterDto x)
    {
        return x.Id;
    }
}
