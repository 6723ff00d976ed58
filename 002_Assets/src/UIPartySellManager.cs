/*
 * Runs the character-sell screen. Start subscribes to additions and removals in
 * CharacterIconManager's SelectedCharacters, keeping a running sell-gold sum and count that
 * UpdateInformation writes to the texts. It then builds the character list as one vertical view or
 * a paged one, with grouped or flat rows chosen by the current sort display. Each icon's tap is
 * checked against party, arena-party and lock rules before the selection is changed. MoveLeft and
 * MoveRight wrap the page and rebuild through ResetDisplay and Display, and the execute button
 * goes through CheckAlreadyFusion.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Party;
using Assets.Scripts.Core.Utility;
using Burst.Shared.Common;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.Party;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public partial class UIPartySellManager : SingletonMonoBehaviour<UIPartySellManager>
{
    /// <summary>
    /// キャラクターリストスクロールビュー
    /// </summary>
    public CharacterScrollViewPrefabController CharacterScrollView;

    public UIScrollViewController UIScrollViewController;

    /// <summary>
    /// キャラクターアイコンプレハブ
    /// </summary>
    public GameObject CharacterIconPrefab;

    /// <summary>
    /// リストパネル
    /// </summary>
    public GameObject ListPanel;

    /// <summary>
    /// キャラクター詳細プレハブコントローラー
    /// </summary>
    public CharacterDetailPrefabController CharacterDetailPrefabController;

    public Text GetGoldText;

    public Text TotalGoldText;

    public Text SelectCountText;

    public Button ResetButton;

    public Button ExecuteButton;

    /// <summary>
    /// Sum of FusionSellMasterDto.SellGold over the selected characters, kept in step by the add
    /// and remove subscriptions in Start.
    /// </summary>
    private int _getGold;

    /// <summary>
    /// Number of selected characters, raised on each add and lowered on each remove.
    /// </summary>
    private int _selectCount;

    /// <summary>
    /// Current user gold plus _getGold, capped at AppCode.MaxGold; CheckAlreadyFusion compares it
    /// with the cap.
    /// </summary>
    private int _totalGold;

    /// <summary>
    /// Two-line confirmation text with the count and the gold, formatted with thousands separators
    /// by "#,0", so 12345 shows as 12,345.
    /// </summary>
    private string ConfirmNormal
    {
        get
        {
            return string.Join(Environment.NewLine, new string[]
            {
                string.Format("キャラクターを<color=yellow>{0}体</color>売却します。", _selectCount),
                string.Format("獲得ゴルド：<color=yellow>{0}</color>", _getGold.ToString("#,0"))
            });
        }
    }

    /// <summary>
    /// Same text as ConfirmNormal with a blank line and a warning line about characters rated 4
    /// stars or more.
    /// </summary>
    private string ConfirmAlert
    {
        get
        {
            return string.Join(Environment.NewLine, new string[]
            {
                string.Format("キャラクターを<color=yellow>{0}体</color>売却します。", _selectCount),
                string.Format("獲得ゴルド：<color=yellow>{0}</color>", _getGold.ToString("#,0")),
                string.Empty,
                "<color=yellow>★4以上のキャラクターが含まれています。</color>"
            });
        }
    }

    private IEnumerator Start()
    {
        // Each added character adds its sell gold and one to the count, then refreshes the texts;
        // the remove handler below undoes both, so the totals follow the collection rather than
        // being recounted.
        CharacterIconManager.Instance.SelectedCharacters.ObserveAdd()
            .Subscribe(x =>
            {
                UserEquipCharacterDto characterIcon = x.Value;
                _getGold += characterIcon.FusionSellMasterDto.SellGold;
                _selectCount++;

                UpdateInformation();
            }, ex => { });
        CharacterIconManager.Instance.SelectedCharacters.ObserveRemove()
            .Subscribe(x =>
            {
                UserEquipCharacterDto characterIcon = x.Value;
                _getGold -= characterIcon.FusionSellMasterDto.SellGold;
                _selectCount--;

                UpdateInformation();
            }, ex => { });
        // Any selection still held by the shared manager is dropped when the screen opens.
        CharacterIconManager.Instance.SelectedCharacters.Clear();

        // After the manager's reset, the fields and texts are zeroed directly rather than left to
        // removal events.
        ResetButton.onClick.AddListener(() =>
        {
            CharacterIconManager.Instance.Reset();
            ResetInfomation();
        });

        // Selling goes through CheckAlreadyFusion so warnings can be confirmed before ExecuteSell
        // runs.
        ExecuteButton.onClick.AddListener(CheckAlreadyFusion);

        #region キャラクターリストの表示

        // The scroll view must be prepared before MaxPage and CurrentPage are read, since both
        // decide which layout is built below. GetMaxPage also picks the characters to list.
        UIScrollViewController.MaxPage = CharacterScrollView.GetMaxPage();
        UIScrollViewController.CurrentPage = 1;
        yield return StartCoroutine(CharacterScrollView.PrepareScrollView());

        // With at most one page, a plain vertical view with no page buttons is built; otherwise a
        // pager view gets MoveLeft and MoveRight as its page callbacks.
        if (UIScrollViewController.MaxPage <= 1)
        {
            // Sort displays listed in GroupingSortDisplays use group rows built by
            // SetDataToScrollViewGrouping; other sorts list characters flat, 50 per page, starting
            // from page 1.
            if(ClientConst.GroupingSortDisplays.Contains(GlobalObject.Instance.SortDisplayReactiveProperty.Value))
            {
                yield return StartCoroutine(this.UIScrollViewController.CreateScrollView<CharacterIconGroupingStruct>(
                    CharacterScrollView.GetGroupingDataByCurrentPage(this.UIScrollViewController.CurrentPage),
                    CharacterScrollView.CharacterIconGroupingPrefab,
                    SetDataToScrollViewGrouping,
                    ScrollViewType.Vertical));
            }
            else
            {
                yield return StartCoroutine(this.UIScrollViewController.CreateScrollView<UserEquipCharacterDto>(
                    CharacterScrollView.TrimedCharacters.Paginate(50, this.UIScrollViewController.CurrentPage),
                    CharacterScrollView.CharacterIconPrefab,
                    SetDataToScrollView,
                    ScrollViewType.Vertical));
            }
        }
        else
        {
            if(ClientConst.GroupingSortDisplays.Contains(GlobalObject.Instance.SortDisplayReactiveProperty.Value))
            {
                yield return StartCoroutine(this.UIScrollViewController.CreateScrollView<CharacterIconGroupingStruct>(
                    CharacterScrollView.GetGroupingDataByCurrentPage(this.UIScrollViewController.CurrentPage),
                    CharacterScrollView.CharacterIconGroupingPrefab,
                    SetDataToScrollViewGrouping,
                    ScrollViewType.VerticalPager,
                    MoveLeft,
                    MoveRight));
            }
            else
            {
                yield return StartCoroutine(this.UIScrollViewController.CreateScrollView<UserEquipCharacterDto>(
                    CharacterScrollView.TrimedCharacters.Paginate(50, this.UIScrollViewController.CurrentPage),
                    CharacterScrollView.CharacterIconPrefab,
                    SetDataToScrollView,
                    ScrollViewType.VerticalPager,
                    MoveLeft,
                    MoveRight));
            }
        }
        #endregion
    }

    /// <summary>
    /// ScrollViewにデータを追加する
    /// </summary>
    /// <param name="targetObj">Contents</param>
    /// <param name="data">UserEquipCharacterDto</param>
    private void SetDataToScrollView(GameObject targetObj, UserEquipCharacterDto data, int index)
    {
        // A flat row is just one icon, so the view's index is passed straight through.
        SetCharacterIcon(targetObj, data, index);
    }

    /// <summary>
    /// ScrollViewにグルーピングデータを追加する
    /// </summary>
    /// <param name="targetObj">Contents</param>
    /// <param name="data">UserEquipCharacterDto</param>
    private void SetDataToScrollViewGrouping(GameObject targetObj, CharacterIconGroupingStruct data, int parentIndex)
    {
        // The group row is registered under its parent index before its icons are added, so each
        // icon index returned by AddCharacterIcon belongs to that group.
        var controller = targetObj.GetComponent<CharacterIconGroupingPrefabController>();
        controller.Set(data);
        CharacterScrollView.AddCharacterIconParentController(parentIndex, controller);

        foreach(var chara in data.EquipCharacters)
        {
            // One icon is created per character in the group; SetParent with false keeps the
            // prefab's local layout inside the group's icon container.
            var characterIcon = GameObject.Instantiate(CharacterScrollView.CharacterIconPrefab);
            characterIcon.transform.SetParent(controller.CharacterIconParent, false);
            var index = CharacterScrollView.AddCharacterIcon(characterIcon, parentIndex);
            SetCharacterIcon(characterIcon, chara, index);
        }
    }

    private void SetCharacterIcon(GameObject characterIcon, UserEquipCharacterDto data, int index = 0)
    {
        // Party and arena membership are worked out once here and captured by the tap handler, so
        // they reflect the decks as they were when the icon was built.
        var characterIconController = characterIcon.GetComponent<CharacterIconController>();

        // パーティ編成中判定
        var isContains = GlobalObject.Instance.UserDecks.Select(x =>
            x.UserDeckDetails.Any(z => z.EquipCharacterId == data.Id)).Any(x => x);
        var isArenaContains = false;
        if (GlobalObject.Instance.UseArenaDeck != null && GlobalObject.Instance.UseArenaDeck.UserDeckDetails != null)
        {
            // アリーナパーティ編成中判定
            isArenaContains = GlobalObject.Instance.UseArenaDeck.UserDeckDetails.Any(z => z.EquipCharacterId == data.Id);
        }

        characterIconController.Set(
            data,
            true,
            () => { // 選択時アクション
                // Characters in any party, then in the arena party, are refused with a notice and
                // never reach the selection.
                if (isContains)
                {
                    NoticeManager.Instance.CreateNoticeShort(
                        "売却できません",
                        string.Join(Environment.NewLine, new[]
                        {
                            "パーティに編成中のため、",
                            "売却できません。",
                            "パーティから外して再度お試しください。",
                        }),
                        "OK");
                }
                else if (isArenaContains)
                {
                    NoticeManager.Instance.CreateNoticeShort(
                        "売却できません",
                        string.Join(Environment.NewLine, new[]
                        {
                            "アリーナ専用パーティに",
                            "編成中のため、売却できません。",
                            "パーティから外して再度お試しください。",
                        }),
                        "OK");
                }
                else
                {
                    // ドロップ済み判定用
                    var selectedIds = CharacterIconManager.Instance.SelectedCharacters.ToArray().Select(x => x.Id).ToArray();

                    // ロック済み判定
                    if (data.Lock && !selectedIds.Contains(data.Id)) {
                        NoticeManager.Instance.CreateNoticeShort(
                        "売却できません",
                        string.Join(Environment.NewLine, new[]
                        {
                            "ロックされているため、",
                            "売却できません。",
                            "ロックを外して再度お試しください。",
                        }),
                        "OK");
                        return;
                    }
                    // ドロップ動作用
                    characterIconController.OnClick();
                }
            },
            () => { // 詳細押下時アクション
                // Opening details clears the icon's new mark and switches to the detail panel for
                // this character.
                characterIconController.HideNew();
                SwitchPanel(Panel.Detail, data);
            },
            index,
            true);

        // パーティ編成中判定
        characterIconController.SetInPartyIcon(isContains || isArenaContains);

        // Stops here if the manager instance is gone, before the selection is read.
        if (!CharacterIconManager.Instance) // ゲーム終了時に削除したアイコンが呼ばれるのを防ぐ措置
        {
            return;
        }

        // 売却候補欄に入っていたらインデックスを表示する
        if (CharacterIconManager.Instance.SelectedCharacters.Select(x => x.Id).Contains(data.Id))
        {
            var chara = CharacterIconManager.Instance.SelectedCharacters.First(x => x.Id == data.Id);
            var selectIndex = CharacterIconManager.Instance.SelectedCharacters.IndexOf(chara);
            characterIconController.SetSelectIcon(selectIndex + 1);
        }
    }

    private void UpdateInformation()
    {
        // Takes the smaller of the capped maximum and gold plus sell gold; for example with a cap
        // of 1000, 900 gold and 300 sell gold gives 1000.
        _totalGold = AppCode.MaxGold >= (_getGold + GlobalObject.Instance.UserInfo.Gold)
            ? _getGold + GlobalObject.Instance.UserInfo.Gold : AppCode.MaxGold;

        GetGoldText.text = _getGold.ToString();
        TotalGoldText.text = string.Format("{0}", _totalGold);
        // The count is shown against a fixed 10.
        SelectCountText.text = string.Format("<color=yellow>{0}</color>/{1}", _selectCount, 10);
    }

    /// <summary>
    /// Zeroes all three totals and their texts; public so other code can clear the display
    /// alongside the selection.
    /// </summary>
    public void ResetInfomation()
    {
        _getGold = 0;
        _totalGold = 0;
        _selectCount = 0;

        GetGoldText.text = _getGold.ToString();
        TotalGoldText.text = _totalGold.ToString();
        SelectCountText.text = string.Format("<color=yellow>{0}</color>/{1}", _selectCount, 10);
    }

    private void CheckAlreadyFusion()
    {
        GlobalObject.Instance.VoiceDisposeAndNew();

        // Warnings are gathered first; an empty list means the sell runs with no dialog.
        var messages = new List<string>();

        if (PartyUtil.ExistsAlreadyFusion(CharacterIconManager.Instance.SelectedCharacters)) 
        {
            messages.Add("強化済みのキャラクターが含まれています。");
        }

        // Uses <=, so a total exactly at the cap also warns that gold will not grow past it.
        if(AppCode.MaxGold <= _totalGold)
        {
            // Argument 1 is the currency name and argument 0 the cap, formatted with thousands
            // separators.
            messages.Add(string.Format("{1}は{0:#,0}以上増加しません。", AppCode.MaxGold, "ゴルド"));
        }

        if (0 < messages.Count)
        {
            // A blank line and the final question are added only when there is at least one
            // warning.
            messages.AddRange(new[]
            {
                string.Empty,
                "本当によろしいですか？",
            });

            // The sell button calls ExecuteSell; the cancel button passes no action.
            NoticeManager.Instance.CreateNoticeShort(
                "売却確認",
                String.Join(Environment.NewLine, messages.ToArray()),
                "売却する",
                ExecuteSell,
                "キャンセル");
        }
        else
        {
            ExecuteSell();
        }
    }

    private void MoveLeft()
    {
        // Wraps from page 1 to the last page, otherwise steps back one; with 4 pages, 1 goes to 4
        // and 3 goes to 2.
        this.UIScrollViewController.CurrentPage = this.UIScrollViewController.CurrentPage == 1 ? this.UIScrollViewController.MaxPage : this.UIScrollViewController.CurrentPage -= 1;

        ResetDisplay();
    }

    private void MoveRight()
    {
        // Wraps from the last page to page 1, otherwise steps forward one; with 4 pages, 4 goes to
        // 1 and 2 goes to 3.
        this.UIScrollViewController.CurrentPage = this.UIScrollViewController.CurrentPage == this.UIScrollViewController.MaxPage ? 1 : this.UIScrollViewController.CurrentPage += 1;

        ResetDisplay();
    }

    /// <summary>
    /// Called after list changes such as sorting; pass bySorted true to force a return to page 1.
    /// </summary>
    public void ResetDisplay(bool bySorted = false)
    {
        // Old rows are cleared before the page count is recomputed, so the new layout starts
        // empty.
        UIScrollViewController.ClearContents();
        this.UIScrollViewController.MaxPage = CharacterScrollView.GetMaxPage();
        // The current page is kept only while there are several pages, the list was not re-sorted
        // and it still reaches that page; otherwise the view returns to page 1.
        this.UIScrollViewController.CurrentPage = this.UIScrollViewController.MaxPage != 1 && !bySorted && this.UIScrollViewController.CurrentPage <= this.UIScrollViewController.MaxPage
            ? this.UIScrollViewController.CurrentPage : 1;
        // The rebuild runs as a coroutine, so this method returns before the new rows exist.
        base.StartCoroutine(Display());
    }

    /// <summary>
    /// Same layout choice as in Start, but it keeps the CurrentPage set by ResetDisplay instead of
    /// setting page 1.
    /// </summary>
    private IEnumerator Display()
    {
        yield return StartCoroutine(CharacterScrollView.PrepareScrollView());
        
        if (this.UIScrollViewController.MaxPage <= 1)
        {
            if(ClientConst.GroupingSortDisplays.Contains(GlobalObject.Instance.SortDisplayReactiveProperty.Value))
            {
                yield return StartCoroutine(this.UIScrollViewController.CreateScrollView<CharacterIconGroupingStruct>(
                    CharacterScrollView.GetGroupingDataByCurrentPage(this.UIScrollViewController.CurrentPage),
                    CharacterScrollView.CharacterIconGroupingPrefab,
                    SetDataToScrollViewGrouping,
                    ScrollViewType.Vertical));
            }
            else
            {
                yield return StartCoroutine(this.UIScrollViewController.CreateScrollView<UserEquipCharacterDto>(
                    CharacterScrollView.TrimedCharacters.Paginate(50, this.UIScrollViewController.CurrentPage),
                    CharacterScrollView.CharacterIconPrefab,
                    SetDataToScrollView,
                    ScrollViewType.Vertical));
            }
        }
        else
        {
            if(ClientConst.GroupingSortDisplays.Contains(GlobalObject.Instance.SortDisplayReactiveProperty.Value))
            {
                yield return StartCoroutine(this.UIScrollViewController.CreateScrollView<CharacterIconGroupingStruct>(
                    CharacterScrollView.GetGroupingDataByCurrentPage(this.UIScrollViewController.CurrentPage),
                    CharacterScrollView.CharacterIconGroupingPrefab,
                    SetDataToScrollViewGrouping,
                    ScrollViewType.VerticalPager,
                    MoveLeft,
                    MoveRight));
            }
            else
            {
                yield return StartCoroutine(this.UIScrollViewController.CreateScrollView<UserEquipCharacterDto>(
                    CharacterScrollView.TrimedCharacters.Paginate(50, this.UIScrollViewController.CurrentPage),
                    CharacterScrollView.CharacterIconPrefab,
                    SetDataToScrollView,
                    ScrollViewType.VerticalPager,
                    MoveLeft,
                    MoveRight));
            }
        }
    }

    /// <summary>
    /// 指定したパネルに切り替える
    /// </summary>
    /// <param name="nextPanel">次の表示パネル</param>
    public void SwitchPanel(Panel nextPanel, UserEquipCharacterDto userEquipCharacter = null)
    {
        // Only the two Panel values are handled; the other switch arguments give the panels to
        // hide and show, the title, and the callbacks.
        switch (nextPanel)
        {
            case Panel.CharacterList:
                // Going back hides the detail, shows the list, restores the page title from the
                // navigator settings and shows the global footer again.
                StartCoroutine(
                    GlobalNavigatorController.Instance.SwitchPanel(
                        new GameObject[]
                        {
                            CharacterDetailPrefabController.gameObject
                        },
                        new GameObject[]
                        {
                            ListPanel
                        },
                        GlobalNavigatorSettings.Instance.PageTitle,
                        string.Empty,
                        null,
                        () => {
                            GlobalNavigatorSettings.Instance.ShowGlobalFooter = true;
                        },
                        null
                    ));
                break;
            case Panel.Detail:
                // The detail view hides the list and the global footer, then fills the detail
                // controller with the chosen character, whose back action returns here with
                // CharacterList.
                StartCoroutine(
                    GlobalNavigatorController.Instance.SwitchPanel(
                        new GameObject[]
                        {
                            ListPanel
                        },
                        new GameObject[]
                        {
                            CharacterDetailPrefabController.gameObject
                        },
                        "キャラクター詳細",
                        string.Empty,
                        null,
                        () => {
                            GlobalNavigatorSettings.Instance.ShowGlobalFooter = false;
                        },
                        () =>
                        {
                            // userEquipCharacter defaults to null, so the caller supplies the
                            // character when switching to Detail.
                            CharacterDetailPrefabController.Set(
                                userEquipCharacter, 
                                () => {
                                    SwitchPanel(Panel.CharacterList);
                                },
                                true);
                        }
                    )
                );
                break;
        }
    }

    /// <summary>
    /// 切り替えるパネルの種類
    /// </summary>
    public enum Panel
    {
        /// <summary>
        /// List panel, shown on entry and after leaving the detail view.
        /// </summary>
        CharacterList,
        /// <summary>
        /// Detail panel for one character, opened from an icon's detail action.
        /// </summary>
        Detail
    }
}
