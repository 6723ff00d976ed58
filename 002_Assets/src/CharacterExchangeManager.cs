/*
 * Runs a character exchange screen with three panels: a list of exchange items, a list of owned
 * characters to spend, and a character detail view. Start saves the global sort settings, forces
 * acquisition order descending, and wires the reset and exchange buttons. OnDestroy puts the saved
 * sort settings back. Selected characters live in the CharacterIconManager singleton, and each
 * change to that selection runs UpdateInformation, which compares the summed PlusLuck with
 * NeedLuck to enable or disable the exchange button. Every panel change goes through SwitchPanel,
 * which hands GlobalNavigatorController the panel to leave, the panel to show and a set of
 * callbacks. After a successful exchange, GlobalObject's owned characters are updated and the
 * scene is reloaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Utility;
using UnityEngine;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.Party;
using Burst.Shared.Dto.User;
using UnityEngine.UI;
using UnityEngine.Events;
using UniRx;

public partial class CharacterExchangeManager : SingletonMonoBehaviour<CharacterExchangeManager>
{
    public GameObject ExchangeItemPanel;
    public UIScrollViewController ExchangeItemScrollView;
    public GameObject CharacterExchangeItemPrefab;

    public GameObject CharacterListPanel;
    public UIScrollViewController CharacterScrollView;
    public GameObject CharacterIconPrefab;

    public Text NeedLuckText;
    public Text SummaryLuckText;
    public Text SelectCountText;
    public Button ResetButton;
    public Button ExchangeButton;
    private BlinkButtonController _blinkButtonController;
    private CanvasGroup _exchangeButtonCanvasGroup;

    public Transform CharacterDetailParent;
    public GameObject CharacterDetailPrefab;
    private CharacterDetailPrefabController _characterDetailPrefabController;

    /// <summary>
    /// Characters that may be spent, rebuilt by ResetDisplay: owned characters in no deck and no
    /// arena deck whose rarity is at least _canSelectNeedRarity. DisplayCharacterList pages through
    /// them.
    /// </summary>
    private UserEquipCharacterDto[] _canExchangeCharacters;
    /// <summary>
    /// Kept from the last fetch so OnSuccessExchange can look up the exchanged item's name by
    /// _detailId.
    /// </summary>
    private CharacterExchangeDetailDto[] _characterExchangeDetails;
    /// <summary>
    /// One-based page index. MoveLeft and MoveRight wrap it between 1 and _maxPage.
    /// </summary>
    private int _currentPage;
    private int _maxPage;
    /// <summary>
    /// Total PlusLuck the selected characters must reach. SwitchToCharacterList sets it, and both
    /// the selection guard and UpdateInformation compare the selected sum against it.
    /// </summary>
    public int NeedLuck { get; private set; }

    private GameObject _currentPanel;
    /// <summary>
    /// The chosen exchange detail's requirements are stored so the detail panel can pass them back
    /// to SwitchToCharacterList when returning.
    /// </summary>
    private int _detailId;
    private int _canSelectNeedRarity;
    private int _canSelectCount;

    /// <summary>
    /// Sort settings in force before the screen opened. OnDestroy restores them.
    /// </summary>
    private SortDisplay _currentSortDisplay;
    private SortType _currentSortType;

    private enum Panel
    {
        ExchangeItem, CharacterList, CharacterDetail
    }

    private IEnumerator Start()
    {
        // The current settings must be captured before they are overwritten below, or OnDestroy
        // would restore the forced values.
        _currentSortDisplay = SingletonMonoBehaviour<GlobalObject>.Instance.SortDisplayReactiveProperty.Value;
        _currentSortType = SingletonMonoBehaviour<GlobalObject>.Instance.NowSortType;

        SingletonMonoBehaviour<GlobalObject>.Instance.SortDisplayReactiveProperty.Value = SortDisplay.入手順;
        SingletonMonoBehaviour<GlobalObject>.Instance.NowSortType = SortType.降順;
        // Re-sorts GlobalObject's character list with the forced settings, so later filtering in
        // ResetDisplay keeps that order.
        SingletonMonoBehaviour<GlobalObject>.Instance.SortUserEquipCharacters();

        _characterDetailPrefabController = CharacterDetailPrefab.GetComponent<CharacterDetailPrefabController>();
        // The screen opens on the exchange items, the panel the first switch leaves.
        _currentPanel = ExchangeItemPanel;

        // Seeds the icon manager's locked-id set from characters already flagged Lock, so icons
        // can be dimmed and the set's count observed later.
        foreach (var lockedId in SingletonMonoBehaviour<GlobalObject>.Instance.UserEquipCharacters.Where(x => x.Lock).Select(x => x.Id))
        {
            SingletonMonoBehaviour<CharacterIconManager>.Instance.LockedEquipCharacterIds.Add(lockedId);
        }

        // Every add or remove in the selection refreshes the summary texts and the exchange
        // button. The empty error handler means a stream error ends the subscription without being
        // raised.
        SingletonMonoBehaviour<CharacterIconManager>.Instance.SelectedCharacters.ObserveCountChanged()
            .Subscribe(x => UpdateInformation(), ex => { });
        _blinkButtonController = ExchangeButton.GetComponent<BlinkButtonController>();
        _exchangeButtonCanvasGroup = ExchangeButton.GetComponent<CanvasGroup>();

        ResetButton.onClick.AddListener(() =>
        {
            SingletonMonoBehaviour<CharacterIconManager>.Instance.Reset();
            // ResetInfomation only rewrites the luck and count texts. It does not change the
            // button or NeedLuck text.
            ResetInfomation();
        });

        ExchangeButton.onClick.AddListener(() =>
        {
            // An empty selection gets an error notice. Otherwise a confirmation dialog listing the
            // selected characters runs ExecuteExchange when confirmed.
            if (SingletonMonoBehaviour<CharacterIconManager>.Instance.SelectedCharacters.Count == 0)
            {
                NoticeManager.Instance.Error("キャラクターを選択してください。", null, "閉じる");
                return;
            }

            CharacterConfirmNoticeManager.Instance.Create(
                "交換確認",
                string.Join(Environment.NewLine, "<color=yellow>交換に使用するキャラクターは失われます。</color>", "よろしいですか？"),
                "交換する",
                ExecuteExchange,
                SingletonMonoBehaviour<CharacterIconManager>.Instance.SelectedCharacters.ToArray()
            );
        });

        GetCurrent();
        yield break;
    }

    /// <summary>
    /// Stores the fetched details, builds a vertical scroll view with one item prefab per detail,
    /// and only after the list is built shows the scene.
    /// </summary>
    private IEnumerator OnSuccess(CharacterExchangeGetResultDto result)
    {
        _characterExchangeDetails = result.CharacterExchangeDetails;
        yield return StartCoroutine(ExchangeItemScrollView.CreateScrollView(
            result.CharacterExchangeDetails, CharacterExchangeItemPrefab, SetExchangeItemDataToScrollView,
            ScrollViewType.Vertical));
        yield return StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.ShowScene());
    }

    private void SetExchangeItemDataToScrollView(GameObject targetObj, CharacterExchangeDetailDto detail, int index)
    {
        var controller = targetObj.GetComponentInChildren<CharacterExchangeItemPrefabController>();
        // The item controller's setup coroutine is started on this behaviour, so it runs under
        // this object's lifetime.
        StartCoroutine(controller.Set(detail));
    }

    /// <summary>
    /// Binds one character icon. The first callback handles a tap-to-select through three guards,
    /// and the second opens the detail panel.
    /// </summary>
    private void SetCharacterDataToScrollView(GameObject targetObj, UserEquipCharacterDto data, int index)
    {
        var controller = targetObj.GetComponentInChildren<CharacterIconController>();
        controller.Set(data, true, () =>
        {
            var selectingCharacterIds = SingletonMonoBehaviour<CharacterIconManager>.Instance.SelectedCharacters
                .Select(x => x.Id).ToArray();

            // Each guard applies only when the character is not yet selected, so tapping an
            // already selected character always reaches controller.OnClick. The checks run in this
            // order: lock, then count, then luck.
            if (!selectingCharacterIds.Contains(data.Id) && data.Lock)
            {
                NoticeManager.Instance.CreateNoticeShort(
                    "選択できません", string.Join(Environment.NewLine, "ロックされているため、", "選択できません。",
                        "ロックを外して再度お試しください。"), "OK");
                return;
            }
            // With _canSelectCount 3, two selected (2 < 3) still allows a pick, but three selected
            // refuses a new one.
            if (!selectingCharacterIds.Contains(data.Id) && _canSelectCount <= selectingCharacterIds.Count())
            {
                NoticeManager.Instance.CreateNoticeShort("選択できません", string.Join(Environment.NewLine, "選択可能なキャラクター数を",
                    "超過しているため、", "選択することができません。"), "OK");
                return;
            }
            var summaryLuck = SingletonMonoBehaviour<CharacterIconManager>.Instance.SelectedCharacters.Sum(x => x.PlusLuck);
            // If NeedLuck is 100 and the selected sum is already 100, further picks are refused
            // because the requirement is met.
            if (!selectingCharacterIds.Contains(data.Id) && NeedLuck <= summaryLuck)
            {
                NoticeManager.Instance.CreateNoticeShort("選択できません", string.Join(Environment.NewLine, "必要なLUCKを超過しているため、", "選択する必要はありません。"), "OK");
                return;
            }
            controller.OnClick();
        }, () => {
            controller.HideNew();
            SwitchToCharacterDetail(data);
        }, index, true);

        // Locked characters are shown dimmed.
        controller.SetIconAlpha(!data.Lock);

        // Re-evaluates the alpha whenever the locked-id set's count changes, so locking or
        // unlocking elsewhere updates this icon.
        controller.SetAdditional(() =>
            SingletonMonoBehaviour<CharacterIconManager>.Instance.LockedEquipCharacterIds.ObserveCountChanged().Subscribe(
                indexCount =>
                {
                    var lockCharacterIds = SingletonMonoBehaviour<CharacterIconManager>.Instance.LockedEquipCharacterIds;
                    controller.SetIconAlpha(!lockCharacterIds.Contains(data.Id));
                }, ex => { }));

        // Restores the selection number badge for icons rebuilt after paging: the character's
        // position in SelectedCharacters plus one, so the first selected shows 1.
        if (SingletonMonoBehaviour<CharacterIconManager>.Instance)
        {
            var selectedCharacters = SingletonMonoBehaviour<CharacterIconManager>.Instance.SelectedCharacters;
            if (selectedCharacters.Select(x => x.Id).Contains(data.Id))
            {
                var selectedCharacter =
                    SingletonMonoBehaviour<CharacterIconManager>.Instance.SelectedCharacters.First(x => x.Id == data.Id);
                var selectedIndex = SingletonMonoBehaviour<CharacterIconManager>.Instance.SelectedCharacters.IndexOf(selectedCharacter);
                controller.SetSelectIcon(selectedIndex + 1);
            }
        }
    }

    /// <summary>
    /// Removes the spent characters from GlobalObject, adds any returned ones, and announces the
    /// obtained item. Pressing OK reloads the scene, which rebuilds all state.
    /// </summary>
    private void OnSuccessExchange(CharacterExchangeResultDto result)
    {
        var removeIds = SingletonMonoBehaviour<CharacterIconManager>.Instance.SelectedCharacters.Select(x => x.Id).ToList();
        SingletonMonoBehaviour<GlobalObject>.Instance.RemoveUserEquipCharacters(removeIds);

        if (result.UserEquipCharacters != null && result.UserEquipCharacters.Any())
            SingletonMonoBehaviour<GlobalObject>.Instance.AddUserEquipCharacters(result.UserEquipCharacters);

        var exchangedItem =
            _characterExchangeDetails.FirstOrDefault(x => x.DetailId == _detailId);
        // Falls back to an empty name if the exchanged detail id is not in the stored details.
        var name = exchangedItem != null ? exchangedItem.CountedName : string.Empty;
        var contents = string.Join(Environment.NewLine, $"<color=yellow>{name}</color>", "を入手しました。");

        NoticeManager.Instance.CreateNoticeShort("交換完了", contents, "OK", () =>
        {
            SingletonMonoBehaviour<GlobalNavigatorController>
                .Instance.LoadScene("CharacterExchangeScene");
        });
    }

    /// <summary>
    /// A single page uses a plain vertical view. More pages use a pager that calls MoveLeft and
    /// MoveRight.
    /// </summary>
    private IEnumerator DisplayCharacterList()
    {
        if (_maxPage <= 1)
        {
            yield return StartCoroutine(CharacterScrollView.CreateScrollView(
                _canExchangeCharacters.Paginate(ClientConst.ScrollViewCharacterPageSize, _currentPage), CharacterIconPrefab, SetCharacterDataToScrollView,
                ScrollViewType.Vertical));
        }
        else
        {
            yield return StartCoroutine(CharacterScrollView.CreateScrollView(
                _canExchangeCharacters.Paginate(ClientConst.ScrollViewCharacterPageSize, _currentPage), CharacterIconPrefab, SetCharacterDataToScrollView,
                ScrollViewType.VerticalPager, MoveLeft, MoveRight));
        }
    }

    private void MoveLeft()
    {
        // From page 1 it wraps to _maxPage. Otherwise it steps back one.
        _currentPage = _currentPage == 1 ? _maxPage : _currentPage -= 1;
        ResetDisplay();
    }

    private void MoveRight()
    {
        // From the last page it wraps to 1. Otherwise it steps forward one.
        _currentPage = _currentPage == _maxPage ? 1 : _currentPage += 1;
        ResetDisplay();
    }

    /// <summary>
    /// Rebuilds the candidate list from current decks and owned characters, recomputes paging, then
    /// redraws the current page.
    /// </summary>
    public void ResetDisplay()
    {
        CharacterScrollView.ClearContents();
        var decks = SingletonMonoBehaviour<GlobalObject>.Instance.UserDecks;
        // Ids used in any deck are collected once each and excluded from the candidates.
        var containedEquipCharacterIds = decks.SelectMany(x => x.UserDeckDetails.Select(y => y.EquipCharacterId)).Distinct().ToList();

        var arenaDeck = SingletonMonoBehaviour<GlobalObject>.Instance.UseArenaDeck;
        if (arenaDeck != null && arenaDeck.UserDeckDetails != null)
        {
            // Arena deck ids are added too, skipping 0 and ids already collected.
            containedEquipCharacterIds.AddRange((from x in arenaDeck.UserDeckDetails where x.EquipCharacterId != 0 && !containedEquipCharacterIds.Contains(x.EquipCharacterId) select x.EquipCharacterId).ToArray());
        }

        _canExchangeCharacters = SingletonMonoBehaviour<GlobalObject>.Instance.UserEquipCharacters.Where(
            x => !containedEquipCharacterIds.Contains(x.Id) && _canSelectNeedRarity <= x.CharacterMasterDto.Rarity)
            .ToArray();

        var targetCount = _canExchangeCharacters.Count();
        // Ceiling division: with a page size of 10, 25 candidates give 2 + 1 = 3 pages and 20 give
        // exactly 2.
        _maxPage = targetCount % ClientConst.ScrollViewCharacterPageSize != 0 ? targetCount / ClientConst.ScrollViewCharacterPageSize + 1 : targetCount / ClientConst.ScrollViewCharacterPageSize;
        // A single page forces page 1. Otherwise the current page is kept so paging keeps its
        // position.
        _currentPage = _maxPage == 1 ? 1 : _currentPage;
        StartCoroutine(DisplayCharacterList());
    }

    public void SwitchToExchangeItem()
    {
        SwitchPanel(Panel.ExchangeItem);
    }

    public void SwitchToCharacterList(int detailId, int needLuck, int canSelectNeedRarity, int canSelectCount)
    {
        _detailId = detailId;
        NeedLuck = needLuck;
        _canSelectNeedRarity = canSelectNeedRarity;
        _canSelectCount = canSelectCount;
        // The same limit goes to the icon manager as its maximum selection count.
        SingletonMonoBehaviour<CharacterIconManager>.Instance.MaxSelectItemCount = _canSelectCount;
        SwitchPanel(Panel.CharacterList);
    }
    
    public void SwitchToCharacterDetail(UserEquipCharacterDto userEquipCharacter)
    {
        SwitchPanel(Panel.CharacterDetail, userEquipCharacter);
    }

    /// <summary>
    /// Each case passes the current and target panel, a title, a subtitle and callbacks. The last
    /// callback of every case records the new panel in _currentPanel, which the next switch passes
    /// as the panel to leave.
    /// </summary>
    private void SwitchPanel(Panel nextPanel, UserEquipCharacterDto userEquipCharacter = null, bool fromCharacterDetail = false)
    {
        switch (nextPanel)
        {
            case Panel.ExchangeItem:
                StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(
                    new[] { _currentPanel }, new[] { ExchangeItemPanel },
                    SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.PageTitle, string.Empty,
                    null, null,
                    () =>
                    {
                        // Going back to the exchange items clears the whole selection.
                        SingletonMonoBehaviour<CharacterIconManager>.Instance.Reset();
                    },
                    () =>
                    {
                        _currentPanel = ExchangeItemPanel;
                    }));
                break;

            case Panel.CharacterList:
                StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(
                    new[] { _currentPanel }, new[] { CharacterListPanel },
                    SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.PageTitle,
                    $"<size=36>▼ 交換に使用するキャラクターを選んでください。 ▼</size>",
                    SwitchToExchangeItem,
                    () => {
                        SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.ShowGlobalFooter = true;
                    },
                    () =>
                    {
                        // Returning from the detail view keeps the current page and list. Any
                        // other entry starts at page 1 with a fresh rebuild. The summary is
                        // refreshed either way.
                        if (!fromCharacterDetail)
                        {
                            _currentPage = 1;
                            ResetDisplay();
                        }

                        UpdateInformation();
                    },
                    () =>
                    {
                        _currentPanel = CharacterListPanel;
                    }));
                break;

            case Panel.CharacterDetail:
                StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(
                    new[] { _currentPanel }, new[] { _characterDetailPrefabController.gameObject },
                    $"キャラクター詳細", string.Empty,
                    () =>
                    {
                        // This path goes through SwitchToCharacterList, so it rebuilds from page
                        // 1. The detail controller's own callback below passes fromCharacterDetail
                        // true and keeps the page instead.
                        SwitchToCharacterList(_detailId, NeedLuck, _canSelectNeedRarity, _canSelectCount);
                    },
                    () =>
                    {
                        // The global footer is hidden while the detail is shown. The
                        // character-list case turns it back on.
                        SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.ShowGlobalFooter = false;
                    },
                    () =>
                    {
                        _characterDetailPrefabController.Set(userEquipCharacter, () =>
                        {
                            SwitchPanel(Panel.CharacterList, fromCharacterDetail: true);
                        }, true);
                    },
                    () =>
                    {
                        _currentPanel = _characterDetailPrefabController.gameObject;
                    }));
                break;
        }
    }

    /// <summary>
    /// Example: NeedLuck 50 with selected PlusLuck summing to 60 makes the button blink, enables it
    /// and sets it to the enabled alpha. A sum of 40 stops the blink, disables it and dims it.
    /// </summary>
    private void UpdateInformation()
    {
        var count = SingletonMonoBehaviour<CharacterIconManager>.Instance.SelectedCharacters.Count;
        var summaryLuck = SingletonMonoBehaviour<CharacterIconManager>.Instance.SelectedCharacters.Sum(x => x.PlusLuck);

        SummaryLuckText.text = $"{summaryLuck}";
        SelectCountText.text = $"<color=yellow>{count}</color>/{_canSelectCount}";
        NeedLuckText.text = NeedLuck.ToString();

        if (NeedLuck <= summaryLuck)
        {
            _blinkButtonController.StartAnimation();
            ExchangeButton.enabled = true;
            _exchangeButtonCanvasGroup.alpha = ClientConst.EnabledAlpha;
        }
        else
        {
            _blinkButtonController.StopAnimation();
            ExchangeButton.enabled = false;
            _exchangeButtonCanvasGroup.alpha = ClientConst.DisabledAlpha;
        }
    }

    /// <summary>
    /// Writes zero for luck and count, keeping the current limit in the count text.
    /// </summary>
    public void ResetInfomation()
    {
        SummaryLuckText.text = "0";
        SelectCountText.text = $"<color=yellow>{0}</color>/{_canSelectCount}";
    }

    private void OnDestroy()
    {
        // The settings are restored only if GlobalObject still exists at teardown.
        if (SingletonMonoBehaviour<GlobalObject>.Instance)
        {
            SingletonMonoBehaviour<GlobalObject>.Instance.SortDisplayReactiveProperty.Value = _currentSortDisplay;
            SingletonMonoBehaviour<GlobalObject>.Instance.NowSortType = _currentSortType;
            SingletonMonoBehaviour<GlobalObject>.Instance.SortUserEquipCharacters();
        }

        base.OnDestroy();
    }
}
