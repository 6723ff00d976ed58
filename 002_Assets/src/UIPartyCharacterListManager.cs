/*
 * Runs the party character list page. On start it builds one hidden detail panel, marks unread
 * characters as read on the server and locally, and draws the list. ResetDisplay works out the
 * page count and current page, then Display builds the scroll view. It chooses grouped or flat
 * icons from the global sort display setting, and a pager layout when there is more than one page.
 * Tapping any icon hides its new mark and swaps the list for the shared detail panel, whose close
 * callback swaps back. A change to the sort display redraws the list through a subscription.
 */
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.Party;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// パーティキャラクター一覧ページマネージャ
/// </summary>
public class UIPartyCharacterListManager : SingletonMonoBehaviour<UIPartyCharacterListManager>
{
    /// <summary>
    /// キャラクター詳細親オブジェクト
    /// </summary>
    public Transform CharacterDetailParent;

    /// <summary>
    /// キャラクター詳細Prefab
    /// </summary>
    public GameObject CharacterDetailPrefab;

    /// <summary>
    /// キャラクタースクロールビュー
    /// </summary>
    public CharacterScrollViewPrefabController CharacterScrollView;

    /// <summary>
    /// UIスクロールビューコントローラー
    /// </summary>
    public UIScrollViewController UIScrollViewController;

    /// <summary>
    /// Root of the list view. It is shown at initialization and swapped against the detail panel in
    /// SwitchPanel.
    /// </summary>
    public GameObject ListPanel;

    /// <summary>
    /// Controller of the one detail instance created in OnSuccess. SwitchPanel reads it, so icons
    /// must not be tappable before OnSuccess has run.
    /// </summary>
    private CharacterDetailPrefabController _characterDetailPrefabController;

    /// <summary>
    /// パネル
    /// </summary>
    private enum Panel
    {
        /// <summary>
        /// 一覧
        /// </summary>

        CharacterList,

        /// <summary>
        /// 詳細
        /// </summary>
        CharacterDetail
    }

    /// <summary>
    /// Initialization runs as a coroutine so that it can wait for the navigator's scene show to
    /// finish.
    /// </summary>
    private void Start()
    {
        StartCoroutine(OnSuccess());
    }

    /// <summary>
    /// 初期化
    /// </summary>
    private IEnumerator OnSuccess()
    {
        ListPanel.SetActive(true);
        // A single detail panel is created once, starts hidden, and is reused for every character.
        var characterDetail = Instantiate(CharacterDetailPrefab);
        characterDetail.SetActive(false);
        characterDetail.transform.SetParent(CharacterDetailParent, false);
        _characterDetailPrefabController = characterDetail.GetComponent<CharacterDetailPrefabController>();

        // 新規キャラ表示
        var unreadCharacters = SingletonMonoBehaviour<GlobalObject>.Instance.UserEquipCharacters.Where(x => x.Unread).ToArray();
        if (unreadCharacters.Length > 0)
        {
            // The read marks are sent without waiting; errors from the request are swallowed, so a
            // failed clear never blocks the page.
            var parameter = new PartyCharacterReadParameter { UserEquipCharacterIds = unreadCharacters.Select(x => x.Id).ToArray() };
            ObservableAPI.PostApiAsync("api/PartyApi/ReadCharacters", parameter)
                .Subscribe(_ => { }, ex => { });
        }
        // The local flags are cleared straight away without waiting for the request.
        foreach (var x in unreadCharacters)
        {
            x.Unread = false;
        }
        // SkipLatestValueOnSubscribe keeps the current value from being delivered at subscribe
        // time, so the explicit ResetDisplay below does the first draw. Later sort changes call
        // ResetDisplay with bySorted left false. AddTo ends the subscription together with this
        // object.
        SingletonMonoBehaviour<GlobalObject>.Instance.SortDisplayReactiveProperty.SkipLatestValueOnSubscribe().Subscribe(_ => ResetDisplay()).AddTo(this);

        ResetDisplay();

        // The footer flag is set before the scene is shown.
        SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.ShowGlobalFooter = true;
        yield return StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.ShowScene());
    }

    /// <summary>
    /// スクロールビューにデータをセットする
    /// </summary>
    /// <param name="targetObj"></param>
    /// <param name="data"></param>
    /// <param name="index"></param>
    private void SetDataToScrollView(GameObject targetObj, UserEquipCharacterDto data, int index)
    {
        var characterIconController = targetObj.GetComponent<CharacterIconController>();

        // The tap callback hides the new mark on this icon only, then opens the detail panel for
        // this icon's character.
        characterIconController.Set(data, true, () =>
        {
            characterIconController.HideNew();
            SwitchPanel(Panel.CharacterDetail, data);
        }, null,
        -1, true);
    }

    /// <summary>
    /// スクロールビューにデータをセットする
    /// </summary>
    /// <param name="targetObj"></param>
    /// <param name="data"></param>
    /// <param name="index"></param>
    private void SetDataToScrollViewGrouping(GameObject targetObj, CharacterIconGroupingStruct data, int index)
    {
        // A group cell sets its own data first, then gets one icon instance per character,
        // parented under CharacterIconParent with world position not kept.
        var groupingPrefab = targetObj.GetComponent<CharacterIconGroupingPrefabController>();
        groupingPrefab.Set(data);

        // In C# 5 and later each foreach iteration has its own character variable, so each icon's
        // tap closure opens its own character rather than the last one.
        foreach (var character in data.EquipCharacters)
        {
            var characterIcon = Instantiate(CharacterScrollView.CharacterIconPrefab);
            characterIcon.transform.SetParent(groupingPrefab.CharacterIconParent, false);

            var characterIconController = characterIcon.GetComponent<CharacterIconController>();

            characterIconController.Set(character, true, () =>
            {
                characterIconController.HideNew();
                SwitchPanel(Panel.CharacterDetail, character);
            }, null, -1, true);
        }
    }

    /// <summary>
    /// 左に移動
    /// </summary>
    private void MoveLeft()
    {
        // This wraps backwards: with MaxPage 3, page 1 goes to 3 and page 3 goes to 2. The false
        // branch assigns CurrentPage and then the outer assignment stores that same value.
        UIScrollViewController.CurrentPage =
            UIScrollViewController.CurrentPage == 1
                ? UIScrollViewController.MaxPage
                : UIScrollViewController.CurrentPage = UIScrollViewController.CurrentPage - 1;

        // Changing the page needs a full rebuild, because ResetDisplay clears the contents and
        // Display fetches the new page.
        ResetDisplay();
    }

    /// <summary>
    /// 右に移動
    /// </summary>
    private void MoveRight()
    {
        // This wraps forwards: with MaxPage 3, page 3 goes to 1 and page 2 goes to 3.
        UIScrollViewController.CurrentPage =
            UIScrollViewController.CurrentPage == UIScrollViewController.MaxPage
                ? 1
                : UIScrollViewController.CurrentPage = UIScrollViewController.CurrentPage + 1;

        ResetDisplay();
    }

    /// <summary>
    /// リロード
    /// </summary>
    public void ResetDisplay(bool bySorted = false)
    {
        // Existing items are cleared before the page count is recomputed, so a reload never stacks
        // a new list on the old one.
        UIScrollViewController.ClearContents();
        // Example: with MaxPage 4 and page 3, a plain reload stays on page 3. If MaxPage falls to
        // 2, page 3 is out of range and resets to 1.
        UIScrollViewController.MaxPage = CharacterScrollView.GetMaxPage();
        // The current page is kept only when there is more than one page, the reload did not come
        // from a sort and the list still reaches that page. Otherwise it starts again at page 1.
        UIScrollViewController.CurrentPage = UIScrollViewController.MaxPage != 1 && !bySorted && UIScrollViewController.CurrentPage <= UIScrollViewController.MaxPage ? UIScrollViewController.CurrentPage : 1;

        // Display runs as a coroutine, so ResetDisplay returns before the view has been built.
        StartCoroutine(Display());
    }

    /// <summary>
    /// 描画する
    /// </summary>
    private IEnumerator Display()
    {
        // The scroll view data is prepared first, and only then is the page data below read from
        // CharacterScrollView.
        yield return StartCoroutine(CharacterScrollView.PrepareScrollView());

        // With one page or none, a plain vertical view is built with no page callbacks. Otherwise
        // the pager layout is used and gets MoveLeft and MoveRight.
        if (UIScrollViewController.MaxPage <= 1)
        {
            // Sort displays listed in GroupingSortDisplays use grouped data for the current page.
            // All others pass TrimedCharacters to Paginate with a size of 50 and the current page.
            if (ClientConst.GroupingSortDisplays.Contains(SingletonMonoBehaviour <GlobalObject>.Instance.SortDisplayReactiveProperty.Value))
            {
                // スクロールビューの生成
                yield return StartCoroutine(UIScrollViewController.CreateScrollView(
                CharacterScrollView.GetGroupingDataByCurrentPage(UIScrollViewController.CurrentPage),
                CharacterScrollView.CharacterIconGroupingPrefab, SetDataToScrollViewGrouping, ScrollViewType.Vertical));
            }
            else
            {
                // スクロールビューの生成
                yield return StartCoroutine(UIScrollViewController.CreateScrollView(
                CharacterScrollView.TrimedCharacters.Paginate(50, UIScrollViewController.CurrentPage),
                CharacterScrollView.CharacterIconPrefab, SetDataToScrollView, ScrollViewType.Vertical));
            }
        }
        else
        {
            // This is the same grouped-or-flat choice as the single-page branch, but it adds the
            // pager callbacks for page turns.
            if (ClientConst.GroupingSortDisplays.Contains(SingletonMonoBehaviour <GlobalObject>.Instance.SortDisplayReactiveProperty.Value))
            {
                // スクロールビューの生成
                yield return StartCoroutine(UIScrollViewController.CreateScrollView(
                CharacterScrollView.GetGroupingDataByCurrentPage(UIScrollViewController.CurrentPage),
                CharacterScrollView.CharacterIconGroupingPrefab, SetDataToScrollViewGrouping, ScrollViewType.VerticalPager, MoveLeft, MoveRight));
            }
            else
            {
                // スクロールビューの生成
                yield return StartCoroutine(UIScrollViewController.CreateScrollView(
                CharacterScrollView.TrimedCharacters.Paginate(50, UIScrollViewController.CurrentPage),
                CharacterScrollView.CharacterIconPrefab, SetDataToScrollView, ScrollViewType.VerticalPager, MoveLeft, MoveRight));
            }
        }
    }

    /// <summary>
    /// パネルスイッチ
    /// </summary>
    /// <param name="nextPanel">移動先パネル</param>
    private void SwitchPanel(Panel nextPanel, UserEquipCharacterDto userEquipCharacter = null)
    {
        // The two cases pass the list panel and the detail panel in swapped order, each with its
        // own title. The last callback is given only when entering the detail panel.
        switch (nextPanel)
        {
            // Returning to the list does not use userEquipCharacter, so the call from the detail
            // close callback passes none.
            case Panel.CharacterList:
                StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(
                    new[]
                    {
                        _characterDetailPrefabController.gameObject
                    },
                    new[]
                    {
                        ListPanel
                    },
                    "キャラクター一覧",
                    string.Empty,
                    null,
                    () =>
                    {
                        // The footer comes back when the list is shown again, which undoes the
                        // detail case.
                        SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.ShowGlobalFooter = true;
                    }));
                break;
            case Panel.CharacterDetail:
                StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(
                    new[]
                    {
                        ListPanel
                    },
                    new[]
                    {
                        _characterDetailPrefabController.gameObject
                    },
                    "キャラクター詳細",
                    string.Empty,
                    null,
                    () =>
                    {
                        // The footer is hidden while the detail panel is shown.
                        SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.ShowGlobalFooter = false;
                    },
                    () =>
                    {
                        // The shared detail panel is filled with the tapped character. Its close
                        // callback switches back to the list, so the two cases alternate.
                        _characterDetailPrefabController.Set(userEquipCharacter, () =>
                        {
                            SwitchPanel(Panel.CharacterList);
                        }, true);
                    }));
                break;
        }
    }
}
