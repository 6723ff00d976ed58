/*
 * Drives the party member change screen: Awake loads either the current normal deck or an
 * arena-only deck handed over through the global object, and Start builds a paged character icon
 * list. The player picks a slot first and then a character. Each change updates
 * CurrentUserDeckDetails, the running CurrentCost and, on deck 1, possibly LeaderEquipId, then
 * rechecks the save button blink. Saving lays the edit out over the four positions, compares it
 * with the stored deck, rejects an all-empty party and sends the request. On success the global
 * deck and leader are rewritten and another scene loads, while SwitchPanel moves between the
 * member list, the party name editor and a character detail view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Arena;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.Party;
using Burst.Shared.Dto.User;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public partial class UIPartyMemberChangeManager : SingletonMonoBehaviour<UIPartyMemberChangeManager>
{
    // 定数: Blinkの速度
    private const float BlinkAnimationSpeed = 0.5f;

    // Inspector割り当て用: キャラクター詳細
    public Transform CharacterDetailParent;
    /// <summary>
    /// Instantiated once in Start and kept hidden under CharacterDetailParent until SwitchPanel
    /// shows it for a long-tapped character.
    /// </summary>
    public GameObject CharacterDetailPreafab;

    // Inspector割り当て用: メインキャンバス
    public CanvasGroup MainCanvasCanvasGroup;

    // Inspector割り当て用: メンバー変更
    public GameObject MemberChangePanel;

    // Inspector割り当て用: パーティ名
    public PartyNameChangePrefabController PartyNameChangePrefabController;
    // Inspector割り当て用: パーティ名ボタン
    public Button PartyNameButton;
    // Inspector割り当て用: パーティ名テキスト
    public Text PartyNameText;

    // Inspector割り当て用: メンバー変更リスト表示用オブジェクト
    public PartyMemberSelectListManager PartyMemberSelectListManager;
    // Inspector割り当て用: デッキのステータス情報
    public UserDeckStatusPrefabController UserDeckStatusPrefabController;

    // Inspector割り当て用: キャラクター選択用スクロールビュー
    public CharacterScrollViewPrefabController CharacterScrollView;
    // Inspector割り当て用: キャラクター詳細 スクロール
    public UIScrollViewController UIScrollViewController;

    public GameObject CharacterIconPrefab;

    public Button SaveButton;
    /// <summary>
    /// Background and foreground images of the save button whose colors BlinkCoroutine cross-fades.
    /// </summary>
    public Image SaveButtonBackgroundImage;
    public Image SaveButtonImage;
    public CanvasGroup SaveButtonCanvasGroup;

    // 定数: デッキのポジション一覧
    private static readonly DeckPosition[] Positions =
    {
        DeckPosition.Position1,
        DeckPosition.Position2,
        DeckPosition.Position3,
        DeckPosition.Position4,
    };

    // 定数: Blinkの色の組み合わせ
    private static readonly Dictionary<bool, Tuple<Color, Color>> BlinkColorways =
        new Dictionary<bool, Tuple<Color, Color>>
        {
            { true, new Tuple<Color, Color>(new Color32(255, 255, 0, 255), Color.black) },
            { false, new Tuple<Color, Color>(new Color32(0, 0, 0, 255), Color.white) },
        };

    // メンバー変更パネル
    public enum PartyMemberChagerPanel
    {
        /// <summary>
        /// Each value picks one case in SwitchPanel; the PartyName and CharacterDetail panels both
        /// lead back to MemberChange.
        /// </summary>
        MemberChange,
        PartyName,
        CharacterDetail
    }

    // プライベート: 編成画面に表示するキャラクターのModel
    private ArenaMasterDto _arenaMasterDto;
    // プライベート: UIのキャラクター詳細
    private CharacterDetailPrefabController _characterDetailPrefabController;
    // プライベート: 現在のパネル
    private GameObject _currentPanel;
    // プライベート: 変更後のパーティ
    private PartyChangeMemberParamter _param = new PartyChangeMemberParamter();
    // プライベート: Disposable
    private System.IDisposable _incrementDisposable;
    // プライベート: Coroutine
    private IEnumerator _blinkCoroutine;

    // パブリック: リーダーのID
    public long LeaderEquipId { get; set; }

    // パブリック: メンバー変更対象のデッキ情報一覧
    public ReactiveCollection<UserDeckDetailDto> CurrentUserDeckDetails { get; set; }

    // パブリック: 現在のコスト
    public int CurrentCost { get; set; }
    // パブリック: 最大コスト
    public int MaxDeckCost { get; set; }

    // パブリック: デッキID
    public int DeckId { get; private set; }

    /// <summary>
    /// True only when Awake took an ArenaMasterDto from the global object. It decides which stored
    /// deck IsChangeMember compares against and which scene a save or a back press loads.
    /// </summary>
    private bool ArenaMemberChange => _arenaMasterDto != null;

    private void Awake()
    {
        CurrentUserDeckDetails = new ReactiveCollection<UserDeckDetailDto>();
        // Normal mode starts from the deck, leader and cost limit in the global user info; the
        // arena branch below overrides all three.
        DeckId = SingletonMonoBehaviour<GlobalObject>.Instance.CurrentDeckId;

        LeaderEquipId = SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.LeaderEquipId;
        MaxDeckCost = SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.MaxDeckCost;

        if (SingletonMonoBehaviour<GlobalObject>.Instance.ArenaMasterDto != null)
        {
            _arenaMasterDto = SingletonMonoBehaviour<GlobalObject>.Instance.ArenaMasterDto;
            // The global value is cleared once it is taken, so a later Awake does not enter arena
            // mode unless it is set again.
            SingletonMonoBehaviour<GlobalObject>.Instance.ArenaMasterDto = null;

            SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.PageTitle = "アリーナ専用パーティ";
            // ArenaMemberChange is already true at this point, so this makes the party name button
            // non-interactable.
            PartyNameButton.interactable = !ArenaMemberChange;

            // An arena party uses DeckId 0 and no leader; the leader checks in ChangeMember also
            // require DeckId 1, so they never apply here.
            DeckId = 0;
            LeaderEquipId = 0;
            MaxDeckCost = _arenaMasterDto.LimitDeckCost;
        }

        // The enumerator is created once and stored so one instance can be started and stopped
        // later; Awake itself does not start it.
        _blinkCoroutine = BlinkCoroutine();

        base.Awake();
    }

    private void Start()
    {
        var characterDetail = Instantiate(CharacterDetailPreafab);
        characterDetail.SetActive(false);
        // Passing false keeps the prefab's local layout instead of keeping its world position
        // under the new parent.
        characterDetail.transform.SetParent(CharacterDetailParent, false);
        _characterDetailPrefabController = characterDetail.GetComponent<CharacterDetailPrefabController>();

        // The pager starts on page 1 with the page count the character scroll view reports for its
        // current contents.
        UIScrollViewController.MaxPage = CharacterScrollView.GetMaxPage();
        UIScrollViewController.CurrentPage = 1;

        PartyNameButton.OnClickResistOverlapAction(() =>
        {
            SwitchPanel(PartyMemberChagerPanel.PartyName);
        });

        SaveButton.OnClickResistOverlapAction(ExecuteChangeMember);

        // Ids of characters still flagged unread are taken before the screen loads, so they can be
        // reported to the server below.
        var userEquipCharacterIds = SingletonMonoBehaviour<GlobalObject>.Instance.UserEquipCharacters
            .Where(x => x.Unread)
            .Select(x => x.Id)
            .ToArray();

        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.StartLoading(false);

        // 遷移後にスクロールビュー表示
        StartCoroutine(OnSuccess());

        // The read notice is sent only when something is unread. It is fire-and-forget: a 30
        // second timeout, Retry(5), and empty handlers that ignore both the result and any error,
        // so the screen never waits on it.
        if (userEquipCharacterIds.Length > 0)
        {
            var api = new PartyCharacterReadParameter { UserEquipCharacterIds = userEquipCharacterIds };
            ObservableAPI.PostApiAsync("api/PartyApi/ReadCharacters", api)
                .Timeout(System.TimeSpan.FromSeconds(30))
                .Retry(5)
                .Subscribe(_ => { }, ex => { });
        }
    }

    /// <summary>
    /// Row callback for the flat list; the scroll view's item index becomes the icon index.
    /// </summary>
    private void SetDataToScrollView(GameObject targetObj, UserEquipCharacterDto data, int index)
    {
        SetCharacterIcon(targetObj, data, index);
    }

    /// <summary>
    /// Row callback for grouped sorting. The group controller is registered under parentIndex, then
    /// one icon per character in the group is created inside it. Each icon uses the index
    /// AddCharacterIcon returns.
    /// </summary>
    private void SetDataToScrollViewGrouping(GameObject targetObj, CharacterIconGroupingStruct data, int parentIndex)
    {
        var charaIconGroupingCtrl = targetObj.GetComponent<CharacterIconGroupingPrefabController>();
        charaIconGroupingCtrl.Set(data);
        CharacterScrollView.AddCharacterIconParentController(parentIndex, charaIconGroupingCtrl);

        foreach (var userEquipChara in data.EquipCharacters)
        {
            var iconPrefab = Instantiate(CharacterScrollView.CharacterIconPrefab);
            iconPrefab.transform.SetParent(charaIconGroupingCtrl.CharacterIconParent, false);
            var index = CharacterScrollView.AddCharacterIcon(iconPrefab, parentIndex);
            SetCharacterIcon(iconPrefab, userEquipChara, index);
        }
    }

    /// <summary>
    /// キャラクターアイコンのセット
    /// </summary>
    private void SetCharacterIcon(GameObject characterIcon, UserEquipCharacterDto data, int index = 0)
    {
        // An icon is marked as in the party when the character is in the deck being edited or in
        // the global arena deck.
        var characterIconController = characterIcon.GetComponent<CharacterIconController>();
        var isInParty = CurrentUserDeckDetails.Any(x =>
        {
            return x.EquipCharacterId == data.Id;
        });

        // The arena deck check runs only when both the global arena deck and its detail list
        // exist; otherwise it stays false.
        var isArenaParty = false;
        if (SingletonMonoBehaviour<GlobalObject>.Instance.UseArenaDeck != null
            && SingletonMonoBehaviour<GlobalObject>.Instance.UseArenaDeck.UserDeckDetails != null)
        {
            isArenaParty = SingletonMonoBehaviour<GlobalObject>.Instance.UseArenaDeck.UserDeckDetails.Any(z =>
            {
                return z.EquipCharacterId == data.Id;
            });
        }

        characterIconController.SetInPartyIcon(isInParty || isArenaParty);
        characterIconController.Set(data, showAbilityPower: true, clicked: () =>
        {
            // A slot is picked first; the tapped character then goes into it.
            var selected = PartyMemberSelectListManager.SelectedUserDeckDetail.Value;
            // With no slot selected, a tap on a character does nothing.
            if (selected == null) return;
            // Picking a character who already sits in another slot shows an error instead of
            // adding them twice.
            if (CurrentUserDeckDetails.Any(x => x.EquipCharacterId == data.Id && x.DeckPositionId != selected.DeckPositionId))
            {
                NoticeManager.Instance.Error("パーティを変更する場合は解除する必要があります。", null, "閉じる");
                return;
            }

            // Tapping the character that already sits in the selected slot passes the check above,
            // and ChangeMember then treats it as clearing that slot.
            ChangeMember(data);
        }, longTap: () => 
        {
            // The long tap into the detail panel is ignored during the tutorial; outside it, the
            // icon's new mark is hidden first.
            if (!SingletonMonoBehaviour<GlobalObject>.Instance.IsTutorial)
            {
                characterIconController.HideNew();
                SwitchPanel(PartyMemberChagerPanel.CharacterDetail, data);
            }
        }, index: index, showDeckIcon: true);
        // Applies the member-change-specific icon extras after Set has filled the icon.
        characterIconController.SetAdditionalForMemberChange();
    }

    /// <summary>
    /// 現在のパーティメンバーを変更する
    /// </summary>
    public void ChangeMember(UserEquipCharacterDto equipCharacter)
    {
        // Expects a selected slot; the icon click handler returns early when none is selected.
        var selectedUserDeckDetail = SingletonMonoBehaviour<PartyMemberSelectListManager>.Instance.SelectedUserDeckDetail.Value;
        var selectedPosition = selectedUserDeckDetail.DeckPositionId;

        // Choosing the character already in the slot means take them out; any other character
        // replaces the slot's occupant.
        var isSameCharacter = equipCharacter.Id == selectedUserDeckDetail.EquipCharacterId;

        // The new entry carries only the slot position plus the character set below; DeckId and
        // Uid are left unset.
        var newUserDeckDetail = new UserDeckDetailDto
        {
            DeckPositionId = selectedUserDeckDetail.DeckPositionId
        };

        if (isSameCharacter)
        {
            // On deck 1 the current leader cannot be taken out. The slot highlight and selection
            // are cleared and an error is shown, leaving cost and members untouched. The highlight
            // index is the position's numeric value minus one.
            if (DeckId == 1 && LeaderEquipId == selectedUserDeckDetail.EquipCharacterId)
            {
                var index = (int)selectedUserDeckDetail.DeckPositionId - 1;
                SingletonMonoBehaviour<PartyMemberSelectListManager>.Instance.PartyMemberPrefabControllers[index].SetSelectIcon(false);
                SingletonMonoBehaviour<PartyMemberSelectListManager>.Instance.SelectedUserDeckDetail.Value = null;
                PartyMemberSelectListManager.SwitchCoverPanel(true);

                NoticeManager.Instance.Error("リーダーを外すことはできません", null, "閉じる");
                return;
            }
            else
            {
                // Clearing the slot stores character id 0 with no character object.
                newUserDeckDetail.EquipCharacterId = 0;
                newUserDeckDetail.UserEquipCharacter = null;
            }
        }
        else
        {
            newUserDeckDetail.EquipCharacterId = equipCharacter.Id;
            newUserDeckDetail.UserEquipCharacter = equipCharacter;
        }

        // The cost of the character leaving the slot is taken off and the cost of the one placed
        // in it is added; emptying the slot adds nothing.
        var oldEquipCharacter = SingletonMonoBehaviour<GlobalObject>.Instance.UserEquipCharacters
            .FirstOrDefault(x => x.Id == selectedUserDeckDetail.EquipCharacterId);
        // Example: with CurrentCost 20, replacing a cost-5 character with a cost-3 one gives 20 -
        // 5 + 3 = 18, while clearing that slot gives 15.
        CurrentCost = CurrentCost
            - (oldEquipCharacter != null ? oldEquipCharacter.CharacterMasterDto.Cost : 0)
            + (newUserDeckDetail.UserEquipCharacter != null ? newUserDeckDetail.UserEquipCharacter.CharacterMasterDto.Cost : 0);
        // On deck 1, putting a different character into the leader's slot passes leadership to the
        // newcomer. The clearing case never gets here, because it returned earlier.
        if (DeckId == 1 && selectedUserDeckDetail.EquipCharacterId != 0 && LeaderEquipId == selectedUserDeckDetail.EquipCharacterId && newUserDeckDetail.EquipCharacterId != 0)
        {
            LeaderEquipId = newUserDeckDetail.EquipCharacterId;
        }

        // The slot list is redrawn with the new entry and its cover panel is switched on again.
        PartyMemberSelectListManager.SetByDeckPosition(selectedUserDeckDetail.DeckPositionId, newUserDeckDetail);
        PartyMemberSelectListManager.SwitchCoverPanel(true);

        // The old entry for this position is swapped for the new one, so the collection holds at
        // most one entry per position; an emptied slot stays as an entry with id 0.
        var removable = CurrentUserDeckDetails.FirstOrDefault(x => x.DeckPositionId == selectedPosition);
        if (removable != null) CurrentUserDeckDetails.Remove(removable);
        CurrentUserDeckDetails.Add(newUserDeckDetail);

        // The blink check runs after the collection is updated; the selection is cleared last, so
        // the next change starts with picking a slot.
        CheckBlinkSaveButton();
        SingletonMonoBehaviour<PartyMemberSelectListManager>.Instance.SelectedUserDeckDetail.Value = null;
    }

    /// <summary>
    /// メンバーを変更する
    /// </summary>
    public void ExecuteChangeMember()
    {
        // When the layout matches the stored deck, pressing save does nothing and sends no
        // request.
        if (IsChangeMember())
        {
            // GroupJoin lays the edit over the four fixed positions, and any position with no
            // entry becomes id 0. Example: entries only for Position1 (id 7) and Position3 (id 9)
            // give 7, 0, 9, 0.
            _param = new PartyChangeMemberParamter
            {
                DeckId = DeckId,
                LeaderEquipId = LeaderEquipId,
                PartyMembers = Positions.GroupJoin(
                    CurrentUserDeckDetails,
                    position => position,
                    user => user.DeckPositionId,
                    (position, user) => new
                    {
                        position,
                        user = user.FirstOrDefault(x => x.DeckPositionId == position)
                    })
                    .Select(x => new PartyMember
                    {
                        DeckPosition = x.position,
                        EquipCharacterId = x.user == null ? 0 : x.user.EquipCharacterId
                    })
                    .ToArray()
            };

            // A party whose four ids are all 0 is refused before any request is made.
            if (_param.PartyMembers.All(x => x.EquipCharacterId == 0))
            {
                NoticeManager.Instance.Error("パーティを空にすることはできません。", null, "閉じる");
                return;
            }

            // The layout is kept in _param, because ChangeMemberOnSuccess rebuilds the global deck
            // from it after the request succeeds.
            ChangeMemerRequestApi();
        }
    }

    /// <summary>
	/// リクエスト成功時の動作.
	/// </summary>
	private void ChangeMemberOnSuccess()
    {
        // An arena save goes straight back to the arena top scene without rewriting the global
        // normal decks or leader.
        if (ArenaMemberChange)
        {
            SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("ArenaTopScene");
            return;
        }

        // A tutorial save moves the tutorial on to the quest top step.
        if (SingletonMonoBehaviour<GlobalObject>.Instance.IsTutorial)
        {
            SingletonMonoBehaviour<GlobalObject>.Instance.TutorialUser.TutorialStatus = TutorialState.QuestTop;
        }

        var userEquipCharacters = SingletonMonoBehaviour<GlobalObject>.Instance.UserEquipCharacters;
        // First throws when no stored deck has this DeckId.
        var currentUserDeck = SingletonMonoBehaviour<GlobalObject>.Instance.UserDecks.First(x => x.DeckId == DeckId);

        var userDeckDetailList = new List<UserDeckDetailDto>();
        // Rebuilds full detail entries from the saved layout, looking each character object up in
        // the global owned-character list.
        _param.PartyMembers.ForEach(x =>
        {
            var equipCharacter = userEquipCharacters
                .FirstOrDefault(equip => x.EquipCharacterId == equip.Id);

            userDeckDetailList.Add(new UserDeckDetailDto
            {
                DeckId = DeckId,
                DeckPositionId = x.DeckPosition,
                EquipCharacterId = x.EquipCharacterId,
                Uid = SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Uid,
                UserEquipCharacter = equipCharacter
            });
        });

        SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.LeaderEquipId = _param.LeaderEquipId;
        // Empty positions are dropped, so the stored deck keeps only filled slots before the deck
        // scene loads.
        currentUserDeck.UserDeckDetails = userDeckDetailList.Where(x => x.EquipCharacterId != 0).ToArray();
        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("PartyDeckScene");
    }

    /// <summary>
    /// すでにDBに保存されているUserDeckDetailと現在のメンバーを比較して、
    /// 変更されていなかったらfalseを返す
    /// </summary>
    private bool IsChangeMember()
    {
        // The comparison base is the global arena deck in arena mode and the stored deck with this
        // DeckId otherwise.
        var userDeckDetails = ArenaMemberChange
            ? SingletonMonoBehaviour<GlobalObject>.Instance.UseArenaDeck.UserDeckDetails
            : SingletonMonoBehaviour<GlobalObject>.Instance.UserDecks.First(x => x.DeckId == DeckId).UserDeckDetails;

        // Both sides become four ids in position order, with 0 for an empty position, so they can
        // be compared element by element.
        var beforeMemberMap = Positions
            .GroupJoin(
                userDeckDetails,
                position => position,
                user => user.DeckPositionId,
                (position, user) => new
                {
                    position,
                    user = user.FirstOrDefault(x => x.DeckPositionId == position)
                })
            .Select(x => new
            {
                DeckPosition = x.position,
                EquipCharacterId = x.user == null ? 0 : x.user.EquipCharacterId,
            })
            .OrderBy(x => x.DeckPosition)
            .Select(x => x.EquipCharacterId)
            .ToArray();

        var currentMemberMap = Positions
            .GroupJoin(
                CurrentUserDeckDetails,
                position => position,
                user => user.DeckPositionId,
                (position, user) => new
                {
                    position,
                    user = user.FirstOrDefault(x => x.DeckPositionId == position)
                })
            .Select(x => new
            {
                DeckPosition = x.position,
                EquipCharacterId = x.user == null ? 0 : x.user.EquipCharacterId,
            })
            .OrderBy(x => x.DeckPosition)
            .Select(x => x.EquipCharacterId)
            .ToArray();

        // Example: stored 10, 11, 0, 0 against edited 10, 12, 0, 0 differ, so this returns true;
        // the same ids in the same positions return false.
        return !beforeMemberMap.SequenceEqual(currentMemberMap);
    }

    /// <summary>
    /// Endless loop of half-cycles: each one cross-fades the save button from one color pair to the
    /// other over BlinkAnimationSpeed, snaps to the target pair, flips, then holds. The pairs are
    /// yellow behind black and black behind white.
    /// </summary>
    private IEnumerator BlinkCoroutine()
    {
        var isOn = true;

        while (true)
        {
            var startTime = Time.time;
            var currentTime = Time.time;

            while (currentTime < startTime + BlinkAnimationSpeed)
            {
                // Runs from 0 toward 1 across the fade. For example, 0.25 seconds into a 0.5
                // second fade gives 0.5.
                var percentage = (currentTime - startTime) / BlinkAnimationSpeed;

                var backgroundColorway = BlinkColorways[!isOn];
                var backgroundColor = Color.Lerp(backgroundColorway.Item1, BlinkColorways[isOn].Item1, percentage);
                var frontColor = Color.Lerp(backgroundColorway.Item2, BlinkColorways[isOn].Item2, percentage);

                SaveButtonBackgroundImage.color = backgroundColor;
                SaveButtonImage.color = frontColor;

                // Time is advanced by adding each frame's delta to its own counter rather than
                // reading Time.time again.
                currentTime += Time.deltaTime;
                yield return null;
            }

            // The loop exits before the fade reaches 1, so the target colors are set exactly here
            // before the flip.
            SaveButtonBackgroundImage.color = BlinkColorways[isOn].Item1;
            SaveButtonImage.color = BlinkColorways[isOn].Item2;
            isOn = !isOn;

            // Holds the reached colors for twice the fade time, 1 second, before the next
            // half-cycle.
            yield return new WaitForSeconds(BlinkAnimationSpeed * 2);
        }
    }

    /// <summary>
    /// Steps one page back and wraps from page 1 to the last page, then rebuilds the list.
    /// </summary>
    private void MoveLeft()
    {
        UIScrollViewController.CurrentPage =
            UIScrollViewController.CurrentPage == 1
            ? UIScrollViewController.MaxPage
            : UIScrollViewController.CurrentPage = UIScrollViewController.CurrentPage - 1;

        ResetDisplay();
    }

    /// <summary>
    /// 右ボタン押下時の処理
    /// </summary>
    private void MoveRight()
    {
        // Steps one page forward and wraps from the last page to page 1, then rebuilds the list.
        UIScrollViewController.CurrentPage =
            UIScrollViewController.CurrentPage == UIScrollViewController.MaxPage
            ? 1
            : UIScrollViewController.CurrentPage = UIScrollViewController.CurrentPage + 1;

        ResetDisplay();
    }

    public void ResetDisplay(bool bySorted = false)
    {
        // Existing rows are cleared and the page count is recalculated before the page is chosen
        // and the list is rebuilt.
        UIScrollViewController.ClearContents();
        UIScrollViewController.MaxPage = CharacterScrollView.GetMaxPage();
        // The page goes back to 1 after a sort, when only one page remains or when the list shrank
        // below it, so it never points past the new page count.
        UIScrollViewController.CurrentPage = UIScrollViewController.MaxPage == 1 || bySorted || UIScrollViewController.CurrentPage > UIScrollViewController.MaxPage ? 1 : UIScrollViewController.CurrentPage;

        // The rebuild runs as a coroutine, so the list fills over the following frames.
        StartCoroutine(Display());
    }

    /// <summary>
    /// Waits for the character scroll view to prepare, then builds one of four layouts. Grouping
    /// sort modes use group rows, other modes use pages of 50 icons. A single page gets a plain
    /// vertical view, and more pages get a pager wired to MoveLeft and MoveRight.
    /// </summary>
    private IEnumerator Display()
    {
        yield return StartCoroutine(CharacterScrollView.PrepareScrollView());

        if (UIScrollViewController.MaxPage <= 1)
        {
            if (ClientConst.GroupingSortDisplays.Contains(SingletonMonoBehaviour<GlobalObject>.Instance.SortDisplayReactiveProperty.Value))
            {
                yield return StartCoroutine(UIScrollViewController.CreateScrollView(
                   source: CharacterScrollView.GetGroupingDataByCurrentPage(UIScrollViewController.CurrentPage),
                   prefab: CharacterScrollView.CharacterIconGroupingPrefab,
                   action: SetDataToScrollViewGrouping,
                   typeScrollView: ScrollViewType.Vertical));
            }
            else
            {
                yield return StartCoroutine(UIScrollViewController.CreateScrollView(
                   source: CharacterScrollView.TrimedCharacters.Paginate(pageSize: 50, page: UIScrollViewController.CurrentPage),
                   prefab: CharacterScrollView.CharacterIconPrefab,
                   action: SetDataToScrollView,
                   typeScrollView: ScrollViewType.Vertical));
            }
        } else
        {
            if (ClientConst.GroupingSortDisplays.Contains(SingletonMonoBehaviour<GlobalObject>.Instance.SortDisplayReactiveProperty.Value))
            {
                yield return StartCoroutine(UIScrollViewController.CreateScrollView(
                    source: CharacterScrollView.GetGroupingDataByCurrentPage(UIScrollViewController.CurrentPage),
                    prefab: CharacterScrollView.CharacterIconGroupingPrefab,
                    action: SetDataToScrollViewGrouping,
                    typeScrollView: ScrollViewType.VerticalPager,
                    rightButtonAction: MoveRight,
                    leftButtonAction: MoveLeft));
            }
            else
            {
                yield return StartCoroutine(UIScrollViewController.CreateScrollView(
                    source: CharacterScrollView.TrimedCharacters.Paginate(pageSize: 50, page: UIScrollViewController.CurrentPage),
                    prefab: CharacterScrollView.CharacterIconPrefab,
                    action: SetDataToScrollView,
                    typeScrollView: ScrollViewType.VerticalPager,
                    rightButtonAction: MoveRight,
                    leftButtonAction: MoveLeft));
            }
        }
    }

    public void SwitchPanel(PartyMemberChagerPanel nextPanel, UserEquipCharacterDto userEquipCharacter = null)
    {
        // Voice playback is reset on every panel change, whichever panel comes next.
        SingletonMonoBehaviour<GlobalObject>.Instance.VoiceDisposeAndNew();
        switch (nextPanel)
        {
            // Going back from the member list leaves the screen for the arena top or party deck
            // scene; once the switch finishes, the footer is shown and the list becomes the
            // current panel.
            case PartyMemberChagerPanel.MemberChange:
                StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(
                    new GameObject[] { _currentPanel },
                    new GameObject[] { MemberChangePanel },
                    SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.PageTitle,
                    string.Empty,
                    () =>
                    {
                        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene(
                            ArenaMemberChange ? "ArenaTopScene" : "PartyDeckScene");
                    },
                    () =>
                    {
                        SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.ShowGlobalFooter = true;
                        _currentPanel = MemberChangePanel;
                    }));
                break;
            case PartyMemberChagerPanel.PartyName:
                // The current panel is set before the switch starts and again when it completes.
                // The last callback fills the name editor with the party name text as it is
                // displayed.
                _currentPanel = PartyNameChangePrefabController.gameObject;
                StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel
                    (
                        new GameObject[] { MemberChangePanel },
                        new GameObject[] { PartyNameChangePrefabController.gameObject },
                        "パーティ名変更",
                        string.Empty,
                        () =>
                        {
                            // Back from the name editor returns to the member list rather than
                            // leaving the screen.
                            SwitchPanel(PartyMemberChagerPanel.MemberChange);
                        },
                        () =>
                        {
                            _currentPanel = PartyNameChangePrefabController.gameObject;
                        },
                        () =>
                        {
                            PartyNameChangePrefabController.Set(PartyNameText.text);
                        }
                    )
                );
                break;
            case PartyMemberChagerPanel.CharacterDetail:
                // The detail panel gets no back action of its own; it returns to the member list
                // through the close callback given to its controller, and the footer stays hidden
                // while it is open.
                _currentPanel = _characterDetailPrefabController.gameObject;
                StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(
                    new GameObject[] { MemberChangePanel },
                    new GameObject[] { _characterDetailPrefabController.gameObject },
                    "キャラクター詳細",
                    string.Empty,
                    null,
                    () =>
                    {
                        _currentPanel = _characterDetailPrefabController.gameObject;
                        SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.ShowGlobalFooter = false;
                    },
                    () =>
                    {
                        _characterDetailPrefabController.Set(
                            userEquipCharacter,
                            () => { SwitchPanel(PartyMemberChagerPanel.MemberChange); },
                            true);
                    }));
                break;
        }
    }
}
