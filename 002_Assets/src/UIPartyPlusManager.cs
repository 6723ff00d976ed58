/*
 * Drives a screen where a base character is picked from a paged or grouped icon list and plus
 * items are chosen to raise its hit point, attack, defense and skill-level plus values. OnSuccess
 * builds the plus item list and, when no arena deck is in use, runs DecideBaseCharacter and
 * registers Back in the scene history. AddFusionResult and RemoveFusionResult adjust running
 * totals and recompute gold for one item at a time, and UpdateFusionResult pushes those totals to
 * the base character view and the information labels. ExecutePlus fills the request parameter and
 * calls the request API. OnSuccessPlus copies the returned values onto the base character and
 * matching deck entries, then plays the effect and clears the totals. State is shared with
 * singletons: GlobalObject's decks and gold, CharacterIconManager's base character and
 * PlusItemSelectListManager's selection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Character;
using Assets.Scripts.Core.Utility;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.Common;
using Burst.Shared.Dto.Party;
using Burst.Shared.Dto.User;
using Burst.Shared.Dto.Item;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UniRx;
using UnityEngine.EventSystems;

public partial class UIPartyPlusManager : SingletonMonoBehaviour<UIPartyPlusManager>
{
    /// <summary>
    /// The two screens SwitchPanel moves between: the selection panel and the character detail
    /// panel.
    /// </summary>
    private enum Panel
    {
        CharacterList,      // 素材選択
        CharacterDetail     // キャラクター詳細
    }

    private const string EventSystem = "EventSystem";

    #region GameObject 

    public Transform CharacterDetailParent;
    public GameObject CharacterDetailPrefab;
    public GameObject SelectPanel;
    public PlusBaseCharacterPrefabController BaseCharacterPrefabController;
    public PlusBaseCharacterMenuPrefabController PlusBaseCharacterMenuPrefabController;
    public FusionEffectPrefabController FusionEffectPrefabController;          // 強化エフェクトコントローラ

    // キャラクタースクロールビュー
    public CharacterScrollViewPrefabController CharacterScrollView;             // キャラクターリスト
    /// <summary>
    /// Paged view for the character icons; MoveLeft, MoveRight and ResetDisplay set its CurrentPage
    /// and MaxPage before Display fills it.
    /// </summary>
    public UIScrollViewController UIScrollViewController;
    public GameObject CharacterIconPrefab;                                      // キャラクターアイコン部品

    // プラスアイテムスクロールビュー
    public UIScrollViewController PlusItemListScrollViewController;             
    public GameObject PlusItemListPrefab;                                       // プラスアイテム部品

    // ベースキャラクター選択/合成実行
    public Button BaseCharacterSelectButton;
    /// <summary>
    /// Shows _useGold as set by UpdateInformation.
    /// </summary>
    public Text InformationUseGold;
    public Text InformationGetExp;
    public Text InformationSelectCountLabel;
    /// <summary>
    /// Shows the number of distinct selected plus items over the allowed maximum.
    /// </summary>
    public Text InformationSelectCount;
    public Button InformationBackButton;
    public Button InformationExecuteButton;
    public Text InformationExecuteButtonText;
    #endregion

    #region Animation

    public FusionAnimationController FusionAnimationController;                // 材料アイテムリストスクロールアニメーションコントローラ
    /// <summary>
    /// Searched by clip name in OnSuccessPlus to choose the effect clip.
    /// </summary>
    public AnimationClip[] AnimationClips;
    /// <summary>
    /// Left null when no clip in AnimationClips has the looked-up name.
    /// </summary>
    public AnimationClip AnimationClip { get; private set; }

    #endregion

    #region Prefab component

    /// <summary>
    /// SwitchPanel uses this object in both branches, so it has to be assigned before any icon's
    /// detail action or back action runs.
    /// </summary>
    private CharacterDetailPrefabController _characterDetailPrefabController;   // クリックしたキャラクター詳細部品

    #endregion

    /// <summary>
    /// Reused for every request; ExecutePlus overwrites both EquipId and PlusItemIds before each
    /// call.
    /// </summary>
    private PartyPlusParameter _param = new PartyPlusParameter();               // API実行用リクエストパラメータ
    /// <summary>
    /// Source for InstantiatePlusItemList when the plus item view has no rows yet.
    /// </summary>
    private UserEquipPlusItemListDto[] _userEquipPlusItemList;                  // プラスアイテム一覧データ
    /// <summary>
    /// Running totals for the current selection; OnSuccessPlus zeroes all five together once the
    /// effect is triggered.
    /// </summary>
    private int _useGold;                                                       // 使用ゴールド
    private int _plusHitPoint;                                                  // プラス値_体力
    private int _plusAttack;                                                    // プラス値_攻撃力
    private int _plusDefense;                                                   // プラス値_防御力
    private int _plusSkillLevel;                                                // プラス値_スキルレベル
    private bool _isConfirm;                                                    // 詳細情報を確認したかどうか

    /// <summary>
    /// Characters attending a raid or holy war cannot be chosen as the base; a null array skips
    /// that check.
    /// </summary>
    private long[] _raidAttendEquipIds;
    private long[] _gvgAttendEquipIds;

    private EventSystem _eventSystem;

    /// <summary>
    /// Order matters: the plus item rows are built first, the base character is decided next, and
    /// InitByBaseCharacter runs last so it sees the chosen base.
    /// </summary>
    private IEnumerator OnSuccess(UserEquipPlusItemListDto[] data)
    {
        // リストをスクロールビューに表示
        yield return StartCoroutine(PlusItemListScrollViewController.CreateScrollView(data, PlusItemListPrefab, SetPlusItemDataToScrollView, ScrollViewType.Vertical));

        // With an arena deck in use, DecideBaseCharacter is skipped and no Back action is
        // registered here.
        if (SingletonMonoBehaviour<GlobalObject>.Instance.UseArenaDeck == null)
        {
            yield return StartCoroutine(DecideBaseCharacter());
            GlobalSceneHistory.AddAction(Back);
        }

        // プラスアイテムリストの初期化を行う
        SingletonMonoBehaviour<PlusItemSelectListManager>.Instance.InitByBaseCharacter();
    }

    /// <summary>
    /// プラスアイテムデータを表示する
    /// </summary>
    /// <param name="targetObj">表示したい部品のオブジェクト</param>
    /// <param name="data">表示したいリストのデータ</param>
    /// <param name="index">プラスアイテム一覧リストのインデックス</param>
    private void SetPlusItemDataToScrollView(GameObject targetObj, UserEquipPlusItemListDto data, int index)
    {
        // Each plus item prefab is expected to carry a PlusItemListPrefabController; the row fills
        // itself through a coroutine started on this manager.
        PlusItemListPrefabController listComponent = targetObj.GetComponent<PlusItemListPrefabController>();

        // 部品初期化
        StartCoroutine(listComponent.Set(data, true));
    }

    /// <summary>
    /// キャラクターデータを表示する
    /// </summary>
    /// <param name="targetObj">表示したい部品のオブジェクト</param>
    /// <param name="data">表示したいリストのデータ</param>
    /// <param name="index">キャラクター一覧リストのインデックス</param>
    private void SetCharacterDataToScrollView(GameObject targetObj, UserEquipCharacterDto data, int index)
    {
        // Flat list rows use the scroll view's own index for the icon.
        SetCharacterIcon(targetObj, data, index);
    }

    /// <summary>
    /// Fills one group row: the group header is set and registered under parentIndex, then one icon
    /// per character is created inside it.
    /// </summary>
    private void SetDataToScrollViewGrouping(GameObject targetObj, CharacterIconGroupingStruct data, int parentIndex)
    {
        // 親を表示する
        var component = targetObj.GetComponent<CharacterIconGroupingPrefabController>();
        component.Set(data);

        // ScrollViewにIndexを登録する
        CharacterScrollView.AddCharacterIconParentController(parentIndex, component);

        // キャラクターをリストに追加
        foreach (var userEquipCharacter in data.EquipCharacters)
        {
            var characterIcon = Instantiate(CharacterScrollView.CharacterIconPrefab);
            // Passing false keeps the icon's local layout values so it sits correctly under the
            // group's icon parent instead of keeping its world position.
            characterIcon.transform.SetParent(component.CharacterIconParent, false);

            // The index returned by the scroll view ties this icon to its group and is handed on
            // to SetCharacterIcon.
            var index = CharacterScrollView.AddCharacterIcon(characterIcon, parentIndex);
            SetCharacterIcon(characterIcon, userEquipCharacter, index);
        }
    }

    /// <summary>
    /// Marks deck membership, dims characters that cannot be enhanced, and wires the tap and detail
    /// callbacks for one icon.
    /// </summary>
    private void SetCharacterIcon(GameObject characterIcon, UserEquipCharacterDto data, int index = 0)
    {
        var characterIconController = characterIcon.GetComponent<CharacterIconController>();

        // パーティーにいるかどうか
        var isInParty = SingletonMonoBehaviour<GlobalObject>.Instance.UserDecks
            .Any(x => x.UserDeckDetails.Any(z => z.EquipCharacterId == data.Id));
        
        // The arena deck and its details may be null, so membership is only checked when both
        // exist.
        var isInArena = false;
        if (SingletonMonoBehaviour<GlobalObject>.Instance.UseArenaDeck != null && SingletonMonoBehaviour<GlobalObject>.Instance.UseArenaDeck.UserDeckDetails != null)
        {
            isInArena = SingletonMonoBehaviour<GlobalObject>.Instance.UseArenaDeck.UserDeckDetails
                        .Any(z => z.EquipCharacterId == data.Id);
        }

        // One marker covers both normal decks and the arena deck.
        characterIconController.SetInPartyIcon(isInParty || isInArena);

        // Characters with every plus value at its cap stay listed but are dimmed; the tap callback
        // refuses them.
        var isMaxPlusAll = CharacterUtil.IsMaxPlusParameters(data);
        if (isMaxPlusAll)
        {
            characterIconController.CanvasGroup.alpha = 0.5f;
        }

        // 選択不可
        if (data.CharacterMasterDto.CharacterUseType != CharacterUseType.Normal)
        {
            // Non-normal use types get the same 0.5 alpha, so the two conditions do not stack.
            characterIconController.CanvasGroup.alpha = 0.5f;
        }

        // The first callback checks in order use type, all-max plus values, raid attendance and
        // holy war attendance; the first failing check shows its message and returns, so OnClick
        // only runs for an eligible character.
        characterIconController.Set(data, true, () =>
        {
            if (data.CharacterMasterDto.CharacterUseType != CharacterUseType.Normal)
            {
                NoticeManager.Instance.Error("ベースには選択できないキャラクターです。");
                return;
            }

            if (isMaxPlusAll)
            {
                NoticeManager.Instance.CreateNoticeShort("強化できません",
                    string.Join(Environment.NewLine, new []{ "全てのプラス値が最大のため、", "強化を行うことができません。"}));
                return;
            }

            if (_raidAttendEquipIds != null && _raidAttendEquipIds.Contains(data.Id))
            {
                NoticeManager.Instance.CreateNoticeShort("強化できません",
                    string.Join(Environment.NewLine, new[] { "レイドバトルで使用中のため、", "現在は強化を行うことができません。" }));
                return;
            }

            if (_gvgAttendEquipIds != null && _gvgAttendEquipIds.Contains(data.Id))
            {
                NoticeManager.Instance.CreateNoticeShort("強化できません",
                    string.Join(Environment.NewLine, new[] { "聖戦で使用中のため、", "現在は強化を行うことができません。" }));
                return;
            }

            characterIconController.OnClick();
        }, () =>
        {
            // The second callback opens the detail panel and pushes a history action that returns
            // to the list for the same character.
            characterIconController.HideNew();
            SwitchPanel(Panel.CharacterDetail, data);
            GlobalSceneHistory.AddAction(() => SwitchPanel(Panel.CharacterList, data));
        }, index);
    }

    #region ボタン操作

    /// <summary>
    /// The plus item rows are built only when the view is empty, so later calls reuse existing rows
    /// but still re-run InitByBaseCharacter.
    /// </summary>
    public IEnumerator InstantiatePlusItemList()
    {
        if (PlusItemListScrollViewController.ContentCount == 0)
        {
            yield return StartCoroutine(PlusItemListScrollViewController.CreateScrollView(_userEquipPlusItemList, PlusItemListPrefab, SetPlusItemDataToScrollView, ScrollViewType.Vertical));
        }

        SingletonMonoBehaviour<PlusItemSelectListManager>.Instance.InitByBaseCharacter();
    }

    #endregion

    #region API実行

    /// <summary>
    /// Sends one master ID per selected entry, so picking the same item twice puts its ID in the
    /// array twice.
    /// </summary>
    private void ExecutePlus()
    {
        _param.EquipId = SingletonMonoBehaviour<CharacterIconManager>.Instance.BaseCharacter.Value.Id;
        _param.PlusItemIds = SingletonMonoBehaviour<PlusItemSelectListManager>.Instance.SelectedPlusItems.Select(x => x.UserEquipPlusItem.PlusItemMaster.Id).ToArray();
        ExecutePlusRequestApi();
    }

    /// <summary>
    /// Applies the server result locally, then switches to the effect panel and plays the matching
    /// animation.
    /// </summary>
    private void OnSuccessPlus(PartyFusionResult result)
    {
        // 選択したベースキャラに結果を適用
        var baseCharacter = SingletonMonoBehaviour<CharacterIconManager>.Instance.BaseCharacter.Value;
        baseCharacter.PlusHitPoint = result.AfterCharacter.PlusHitPoint;
        baseCharacter.PlusAttack = result.AfterCharacter.PlusAttack;
        baseCharacter.PlusDefense = result.AfterCharacter.PlusDefense;
        baseCharacter.SkillLevel = result.AfterCharacter.SkillLevel;

        // デッキ内のキャラクターに適用
        var deckedCharacters = SingletonMonoBehaviour<GlobalObject>.Instance.UserDecks
            .SelectMany(x => x.UserDeckDetails)
            .Where(x => x.EquipCharacterId == baseCharacter.Id)
            .ToArray()
            .Select(x => x.UserEquipCharacter)
            .ToArray();

        deckedCharacters.ForEach(x =>
        {
            x.PlusHitPoint = baseCharacter.PlusHitPoint;
            x.PlusAttack = baseCharacter.PlusAttack;
            x.PlusDefense = baseCharacter.PlusDefense;
            x.SkillLevel = baseCharacter.SkillLevel;
        });

        // エフェクト表示の後、リストから選択アイテムを削除する
        var animationType = result.FusionResult == FusionResult.成功
            ? AnimationParameter.PlusSuccess
            : AnimationParameter.PlusGreatSuccess;

        // An unmapped animation type gives an empty name, which leaves AnimationClip null unless
        // some clip is named that way.
        var clipName = ClientConst.AnimationClipNames.GetValueOrDefault(animationType, string.Empty);
        AnimationClip = AnimationClips.FirstOrDefault(x => x.name == clipName);
        // Without a trigger name for the type, no panel switch happens and the gold, totals and
        // selection are left as they were.
        if (ClientConst.AnimationTriggerNames.TryGetValue(animationType, out string trigger))
        {
            // 強化演出開始ならフッターを非表示にする
            StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(
                new[] { SelectPanel},
                new[] { FusionEffectPrefabController.gameObject },
                string.Empty,
                string.Empty,
                null,
                () =>
                {
                    SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.ShowGlobalHeader = false;
                    SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.ShowGlobalFooter = false;
                }, () =>
                {
                    // SetPlus reads the current selection, so it relies on running before Reset in
                    // the next callback.
                    FusionEffectPrefabController.SetPlus(result.BeforeCharacter, result.AfterCharacter, SingletonMonoBehaviour<PlusItemSelectListManager>.Instance.SelectedPlusItems.Select(x => x.UserEquipPlusItem).ToArray());
                }, () =>
                {
                    // Gold is deducted locally using the amount computed while items were being
                    // selected.
                    SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Gold -= _useGold;

                    // ゼロクリア
                    _useGold = _plusHitPoint = _plusAttack = _plusDefense = _plusSkillLevel = 0;

                    SingletonMonoBehaviour<PlusItemSelectListManager>.Instance.Reset();
                    FusionEffectPrefabController.Animator.SetTrigger(trigger);
                }));
        }
    }

    #endregion

    /// <summary>
    /// Gold is recomputed from the whole grouped selection, while the stat totals change by this
    /// one item; for example adding an Hp item with PlusNum 3 twice gives _plusHitPoint 6.
    /// Categories outside the four cases leave the totals unchanged.
    /// </summary>
    private void AddFusionResult(UserEquipPlusItemDto addedPlusItem)
    {
        _useGold = CharacterStatusManager.CalcPlusGold(SingletonMonoBehaviour<CharacterIconManager>.Instance.BaseCharacter.Value, GetGroupingSelectedPlusItems());

        switch (addedPlusItem.PlusItemMaster.Category)
        {
            case PlusItemCategory.Hpプラス:
                _plusHitPoint += addedPlusItem.PlusItemMaster.PlusNum;
                break;
            case PlusItemCategory.Atkプラス:
                _plusAttack += addedPlusItem.PlusItemMaster.PlusNum;
                break;
            case PlusItemCategory.Defプラス:
                _plusDefense += addedPlusItem.PlusItemMaster.PlusNum;
                break;
            case PlusItemCategory.Skillプラス:
                _plusSkillLevel += addedPlusItem.PlusItemMaster.PlusNum;
                break;
        }
    }

    /// <summary>
    /// Mirrors AddFusionResult, so adding and then removing the same item returns every total to
    /// its earlier value, while gold is again recomputed from what remains selected.
    /// </summary>
    private void RemoveFusionResult(UserEquipPlusItemDto removedPlusItem)
    {
        _useGold = CharacterStatusManager.CalcPlusGold(SingletonMonoBehaviour<CharacterIconManager>.Instance.BaseCharacter.Value, GetGroupingSelectedPlusItems());

        switch (removedPlusItem.PlusItemMaster.Category)
        {
            case PlusItemCategory.Hpプラス:
                _plusHitPoint -= removedPlusItem.PlusItemMaster.PlusNum;
                break;
            case PlusItemCategory.Atkプラス:
                _plusAttack -= removedPlusItem.PlusItemMaster.PlusNum;
                break;
            case PlusItemCategory.Defプラス:
                _plusDefense -= removedPlusItem.PlusItemMaster.PlusNum;
                break;
            case PlusItemCategory.Skillプラス:
                _plusSkillLevel -= removedPlusItem.PlusItemMaster.PlusNum;
                break;
        }
    }

    /// <summary>
    /// Collapses the selection into one DTO per plus item master with ItemCount as the group size,
    /// since the count predicate matches every member; selections A, A, B give two entries with
    /// counts 2 and 1.
    /// </summary>
    private static UserEquipPlusItemDto[] GetGroupingSelectedPlusItems()
    {
        return SingletonMonoBehaviour<PlusItemSelectListManager>.Instance.SelectedPlusItems
            .GroupBy(x => x.UserEquipPlusItem.PlusItemMaster)
            .Select(x => new UserEquipPlusItemDto
            {
                ItemCount = x.Count(group => group.UserEquipPlusItem.PlusItemMaster == x.Key),
                PlusItemMaster = x.Key
            }).ToArray();
    }

    /// <summary>
    /// 表示を更新する
    /// </summary>
    private void UpdateFusionResult()
    {
        // ベースキャラクターの見た目に反映
        BaseCharacterPrefabController.SetAdditional(_plusHitPoint, _plusAttack, _plusDefense, _plusSkillLevel);

        // 情報部分を更新
        UpdateInformation();
    }

    /// <summary>
    /// 情報情報部分の更新
    /// </summary>
    private void UpdateInformation()
    {
        // 使用ゴールド
        InformationUseGold.text = string.Format("{0}", _useGold);

        // プラス経験値
        InformationGetExp.text = "0";

        // アイテム数
        var count = SingletonMonoBehaviour<PlusItemSelectListManager>.Instance.SelectedPlusItems.GroupBy(x => x.UserEquipPlusItem.PlusItemMaster.Id).Count();
        // Counts distinct master IDs rather than entries, so selections A, A, B show 2 against the
        // maximum.
        InformationSelectCount.text = string.Format("<color=yellow>{0}</color>/{1}", count, SingletonMonoBehaviour<PlusItemSelectListManager>.Instance.MaxSelectItemCount);
    }

    private void MoveLeft()
    {
        // Wraps around: with MaxPage 4, page 1 goes to 4 and page 3 goes to 2.
        UIScrollViewController.CurrentPage = UIScrollViewController.CurrentPage == 1 ? UIScrollViewController.MaxPage : --UIScrollViewController.CurrentPage;
        ResetDisplay();
    }

    private void MoveRight()
    {
        // Wraps around: the last page goes back to page 1, any other page moves up by one.
        UIScrollViewController.CurrentPage = UIScrollViewController.CurrentPage == UIScrollViewController.MaxPage ? 1 : ++UIScrollViewController.CurrentPage;
        ResetDisplay();
    }

    /// <summary>
    /// Rebuilds the character list from scratch, recomputing the page count before the coroutine
    /// fills the view.
    /// </summary>
    public void ResetDisplay(bool bySorted = false)
    {
        // Old icons are removed first so the refill does not add to the previous page's contents.
        UIScrollViewController.ClearContents();

        UIScrollViewController.MaxPage = CharacterScrollView.GetMaxPage();
        // The current page is kept on a plain refresh, but a sort, a single-page list or a list
        // shrunk below the current page restarts at page 1.
        UIScrollViewController.CurrentPage = (UIScrollViewController.MaxPage != 1 && !bySorted && UIScrollViewController.CurrentPage <= UIScrollViewController.MaxPage) ? UIScrollViewController.CurrentPage : 1;

        StartCoroutine(Display());
    }

    /// <summary>
    /// Chooses between grouped and flat rows by the current sort display, and between a plain view
    /// and a pager by page count; only the pager gets MoveLeft and MoveRight.
    /// </summary>
    private IEnumerator Display()
    {
        // The character scroll view is prepared before any page data is read from it.
        yield return StartCoroutine(CharacterScrollView.PrepareScrollView());

        if (UIScrollViewController.MaxPage <= 1)
        {
            // グルーピングを選択しているかどうか
            if (ClientConst.GroupingSortDisplays.Contains(SingletonMonoBehaviour<GlobalObject>.Instance.SortDisplayReactiveProperty.Value))
            {
                yield return StartCoroutine(UIScrollViewController.CreateScrollView(
                    CharacterScrollView.GetGroupingDataByCurrentPage(UIScrollViewController.CurrentPage),
                    CharacterScrollView.CharacterIconGroupingPrefab,
                    SetDataToScrollViewGrouping,
                    ScrollViewType.Vertical
                ));
            }
            else
            {
                // The flat list shows 50 icons per page, taken at CurrentPage.
                yield return StartCoroutine(UIScrollViewController.CreateScrollView(
                    CharacterScrollView.TrimedCharacters.Paginate(50, UIScrollViewController.CurrentPage),
                    CharacterScrollView.CharacterIconPrefab,
                    SetCharacterDataToScrollView,
                    ScrollViewType.Vertical
                ));
            }
        }
        else
        {
            // グルーピングを選択しているかどうか
            if (ClientConst.GroupingSortDisplays.Contains(SingletonMonoBehaviour<GlobalObject>.Instance.SortDisplayReactiveProperty.Value))
            {
                yield return StartCoroutine(UIScrollViewController.CreateScrollView(
                    CharacterScrollView.GetGroupingDataByCurrentPage(UIScrollViewController.CurrentPage),
                    CharacterScrollView.CharacterIconGroupingPrefab,
                    SetDataToScrollViewGrouping,
                    ScrollViewType.VerticalPager,
                    MoveLeft,
                    MoveRight
                ));
            }
            else
            {
                yield return StartCoroutine(UIScrollViewController.CreateScrollView(
                    CharacterScrollView.TrimedCharacters.Paginate(50, UIScrollViewController.CurrentPage),
                    CharacterScrollView.CharacterIconPrefab,
                    SetCharacterDataToScrollView,
                    ScrollViewType.VerticalPager,
                    MoveLeft,
                    MoveRight
                ));
            }
        }
    }

    /// <summary>
    /// The list branch hides the detail, restores the page title and shows the footer; the detail
    /// branch hides the selection, hides the footer and fills the detail. Only the detail branch
    /// uses userEquipCharacter.
    /// </summary>
    private void SwitchPanel(Panel nextPanel, UserEquipCharacterDto userEquipCharacter = null)
    {
        switch (nextPanel)
        {
            // 素材選択
            case Panel.CharacterList:
                StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(
                    new[] { _characterDetailPrefabController.gameObject },
                    new[] { SelectPanel },
                    SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.PageTitle,
                    string.Empty,
                    null,
                    () => { SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.ShowGlobalFooter = true; }));
                break;

            // キャラクター詳細
            case Panel.CharacterDetail:
                StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(
                    new[] { SelectPanel },
                    new[] { _characterDetailPrefabController.gameObject },
                    "キャラクター詳細",
                    string.Empty,
                    null,
                    () => { SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.ShowGlobalFooter = false; },
                    () =>
                    {
                        // The detail's back callback returns to the list without a character,
                        // since that branch does not use one.
                        _characterDetailPrefabController.Set(userEquipCharacter, () => SwitchPanel(Panel.CharacterList));
                    }));
                break;
        }
    }
}
