/*
 * Runs the party deck screen. Start builds a horizontal scroll view from the cached user decks in
 * GlobalObject, then wires the buttons and subscriptions, so the handlers only work after that
 * coroutine has run. A small mode machine (Idle, PositionChange, LeaderChange) drives the two edit
 * buttons: the first press enters a mode and the second press commits it. A position change is
 * compared with the cached deck, posted to the ChangeMember API, and on success written back into
 * the cached deck and the visible deck prefab. A leader change posts ChangeLeader and updates
 * UserInfo.LeaderEquipId. The shown deck id is always the scroll content index plus one, and is
 * kept both in GlobalObject and in CurrentDeckId.
 */
using System;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.Party;
using Burst.Shared.Dto.User;
using System.Collections;
using System.Linq;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.Extensions;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Assets.Scripts.EnumValues;
using UniRx;

public partial class UIPartyDeckManager : SingletonMonoBehaviour<UIPartyDeckManager>
{
    /// <summary>
    /// Edit state of the screen. The scroll view can only be used in Idle, and the member and name
    /// changes only start from Idle.
    /// </summary>
    public enum PartyDeckMode
    {
        Idle,
        PositionChange,
        LeaderChange,
    }
    /// <summary>
    /// Targets accepted by SwitchPanel.
    /// </summary>
    public enum PartyDeckPanel
    {
        Party,
        PartyName,
        CharacterDetail,
    }

    /// <summary>
    /// Request body for ChangeMember. ExecuteChangePosition rebuilds it, and
    /// OnSuccessChangePosition reads it back to rebuild the cached deck, so it must stay unchanged
    /// between the post and the success callback.
    /// </summary>
    public PartyChangeMemberParamter ParamPosition = new PartyChangeMemberParamter();
    /// <summary>
    /// Request body for ChangeLeader. This class part only reads its CurrentPositionId,
    /// NextPositionId and DeckId.
    /// </summary>
    public PartyChangeLeaderParamter ParamLeader = new PartyChangeLeaderParamter();

    public Transform CharacterDetailParent;
    public GameObject CharacterDetailPrefab;
    public CanvasGroup MainCanvasCanvasGroup;

    public GameObject PartyPanel;
    public Button MemberChangeButton;
    public Button PositionChangeButton;
    public Image PositionChangeButtonImage;
    public Text PositionChangeButtonText;
    /// <summary>
    /// Cached in Awake. Its alpha dims the button to 0.5 while the scroll view is dragging or
    /// moving.
    /// </summary>
    private CanvasGroup _positionChangeButtonCanvasGroup;
    public Button LeaderChangeButton;
    public Image LeaderChangeButtonImage;
    public Text LeaderChangeButtonText;
    private CanvasGroup _leaderChangeButtonCanvasGroup;

    public UIScrollViewController UIScrollViewController;
    public GameObject PartyDeckPrefab;
    public UserDeckStatusPrefabController UserDeckStatusPrefabController;
    public Sprite ButtonOnImage;
    public Sprite ButtonOffImage;

    /// <summary>
    /// Filled in the order the scroll view creates its items and indexed by _currentContentIndex,
    /// so entry i is assumed to show the i-th deck of UserDecks.
    /// </summary>
    private readonly List<PartyDeckPrefabController> _partyDeckPrefabControllers = new List<PartyDeckPrefabController>();

    public ReactiveProperty<string> PartyName;
    public PartyNameChangePrefabController PartyNameChangePrefabController;

    public Button PartyNameChangeButton;
    public Text PartyNameText;

    /// <summary>
    /// Every change relabels the buttons and turns scrolling on only for Idle; see
    /// AddEventAndMonitoring.
    /// </summary>
    public ReactiveProperty<PartyDeckMode> CurrentMode;
    /// <summary>
    /// Index of the visible scroll page. The deck id is this plus one, so index 2 shows deck 3.
    /// </summary>
    private int _currentContentIndex;
    private CharacterDetailPrefabController _characterDetailPrefabController;

    /// <summary>
    /// Each enumerator is built once in Awake and passed to both StartCoroutine and StopCoroutine,
    /// so the same instance is started and stopped.
    /// </summary>
    private IEnumerator _repeatPlayVoiceChangePositionCoroutine;
    private IEnumerator _repeatPlayVoiceChangeLeaderCoroutine;
    private IDisposable _incrementDisposable;

    /// <summary>
    /// The four fixed slots act as the left side of every GroupJoin. Requests and comparisons
    /// therefore always have four entries, even when a slot is empty.
    /// </summary>
    private readonly static DeckPosition[] Positions = new[]
    {
        DeckPosition.Position1,
        DeckPosition.Position2,
        DeckPosition.Position3,
        DeckPosition.Position4
    };

    private GameObject _currentPanel;

    /// <summary>
    /// Holds the scroll view subscriptions made in AddEventAndMonitoring.
    /// </summary>
    public CompositeDisposable ScrollViewDisposable = new CompositeDisposable();
    public IntReactiveProperty CurrentDeckId = new IntReactiveProperty();
    /// <summary>
    /// Edited working copy of the visible deck's members. It is compared with the cached
    /// GlobalObject deck and is the source of the ChangeMember request.
    /// </summary>
    public ReactiveCollection<UserDeckDetailDto> CurrentUserDeckDetails { get; set; }

    /// <summary>
    /// Creates every reactive property before Start subscribes to them, caches the button canvas
    /// groups, seeds CurrentDeckId from GlobalObject, and then runs the base singleton Awake.
    /// </summary>
    private void Awake()
    {
        PartyName = new StringReactiveProperty();
        CurrentMode = new ReactiveProperty<PartyDeckMode>(PartyDeckMode.Idle);
        CurrentUserDeckDetails = new ReactiveCollection<UserDeckDetailDto>();
        // Only builds the enumerators here. No voice plays until the matching mode is entered and
        // StartCoroutine is called.
        _repeatPlayVoiceChangePositionCoroutine = RepeatPlayVoice(Voice.配置換えしたいキャラクター同士をタップで選択し完了ボタンを押して下さい, 10f);
        _repeatPlayVoiceChangeLeaderCoroutine = RepeatPlayVoice(Voice.リーダーにしたいキャラクターをタップで選択し完了ボタンを押して下さい, 10f);
        _leaderChangeButtonCanvasGroup = LeaderChangeButton.GetComponent<CanvasGroup>();
        _positionChangeButtonCanvasGroup = PositionChangeButton.GetComponent<CanvasGroup>();
        CurrentDeckId.Value = SingletonMonoBehaviour<GlobalObject>.Instance.CurrentDeckId;
        base.Awake();
    }

    /// <summary>
    /// Runs as a coroutine so that each step waits for the one before it: loading, the detail
    /// panel, the scroll view build, sorting, wiring, the scene reveal, and then the tutorial hook.
    /// </summary>
    private IEnumerator Start()
    {
        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.StartLoading(false);

        // A single detail panel is made and hidden here. SwitchPanel reuses it for every character
        // detail view.
        var charaDetail = Instantiate(CharacterDetailPrefab);
        charaDetail.SetActive(false);
        // Passing false to SetParent keeps the prefab's local layout instead of its world
        // position.
        charaDetail.transform.SetParent(CharacterDetailParent, false);
        _characterDetailPrefabController = charaDetail.GetComponent<CharacterDetailPrefabController>();

        _currentPanel = PartyPanel;

        var userDecks = SingletonMonoBehaviour<GlobalObject>.Instance.UserDecks
            .ToArray();
        // Waits until every deck item is created, so _partyDeckPrefabControllers is full before
        // anything indexes it.
        yield return StartCoroutine(UIScrollViewController.CreateScrollView(userDecks, PartyDeckPrefab, SetDataToScrollView, ScrollViewType.Horizontal));

        // Deck ids start at 1 and the scroll view starts on the first page, so it only jumps when
        // another deck is current. For example, deck 3 gives index 2.
        if (SingletonMonoBehaviour<GlobalObject>.Instance.CurrentDeckId != 1)
        {
            _currentContentIndex = SingletonMonoBehaviour<GlobalObject>.Instance.CurrentDeckId - 1;
            UIScrollViewController.Sort(_currentContentIndex);
        }

        // Must come after the scroll view exists, because it subscribes to that view's
        // CurrentContent and drag state.
        AddEventAndMonitoring();

        yield return StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.ShowScene());

        // Needs both the tutorial flag and a live TutorialStateManager. The status is compared as
        // an int against the two server tutorial states that have a screen step here.
        if (SingletonMonoBehaviour<GlobalObject>.Instance.IsTutorial == true &&
            SingletonMonoBehaviour<TutorialStateManager>.Instance)
        {
            switch ((int)SingletonMonoBehaviour<GlobalObject>.Instance.TutorialUser.TutorialStatus)
            {
                case (int)TutorialState.PartyMemberChange:
                    SingletonMonoBehaviour<TutorialStateManager>.Instance.StartTutorial(ClientTutorialState.パーティトップ);
                    break;
                case (int)TutorialState.QuestTop:
                    SingletonMonoBehaviour<TutorialStateManager>.Instance.StartTutorial(ClientTutorialState.パーティトップからホームへ);
                    break;
            }
        }
    }

    /// <summary>
    /// Per-item callback of CreateScrollView. It fills the item with one deck and records its
    /// controller in creation order.
    /// </summary>
    private void SetDataToScrollView(GameObject targetObj, UserDeckDto data, int index)
    {
        var partyDeckPrefabController = targetObj.GetComponent<PartyDeckPrefabController>();
        partyDeckPrefabController.Set(data.DeckId, data.UserDeckDetails);
        _partyDeckPrefabControllers.Add(partyDeckPrefabController);
    }

    /// <summary>
    /// When nothing differs from the saved deck, it clears the selection and returns to Idle
    /// without calling the API. Otherwise it builds the request and posts it.
    /// </summary>
    private void ExecuteChangePosition()
    {
        if (IsChangeMember() == false)
        {
            _partyDeckPrefabControllers[_currentContentIndex].InitSelectIcon();
            CurrentMode.Value = PartyDeckMode.Idle;
            return;
        }

        // Maps each of the four positions to the equip id in CurrentUserDeckDetails, with 0 for an
        // empty slot. If only Position1 and Position3 are filled, PartyMembers becomes P1:id,
        // P2:0, P3:id, P4:0.
        ParamPosition = new PartyChangeMemberParamter
        {
            DeckId = SingletonMonoBehaviour<GlobalObject>.Instance.CurrentDeckId,
            LeaderEquipId = SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.LeaderEquipId,
            PartyMembers = Positions
                .GroupJoin(CurrentUserDeckDetails, position => position, user => user.DeckPositionId, (position, user) => new { position, user = user.FirstOrDefault(x => x.DeckPositionId == position) })
                .Select(x => new PartyMember
                {
                    DeckPosition = x.position,
                    EquipCharacterId = x.user == null ? 0 : x.user.EquipCharacterId
                })
                .ToArray()
        };

        RequestApiPositionChange();
    }

    /// <summary>
    /// Sends no request when the chosen slot is already the leader or when nothing was chosen
    /// (NextPositionId 0). It just clears the selection and returns to Idle.
    /// </summary>
    public void ExecuteChangeLeader()
    {
        if (ParamLeader.CurrentPositionId == ParamLeader.NextPositionId || ParamLeader.NextPositionId == 0)
        {
            CurrentMode.Value = PartyDeckMode.Idle;
            _partyDeckPrefabControllers[_currentContentIndex].InitSelectIcon();
            return;
        }

        ChangeLeader();
    }

    /// <summary>
    /// Builds two four-item arrays of equip ids in position order, one from the saved deck and one
    /// from the edited copy, and reports any difference. Saved 10,20,0,0 against edited 20,10,0,0
    /// returns true, so a pure swap counts as a change.
    /// </summary>
    private bool IsChangeMember()
    {
        // First requires the current deck id to exist in UserDecks; otherwise it throws.
        var userDeckDetails = SingletonMonoBehaviour<GlobalObject>.Instance.UserDecks
            .First(x => x.DeckId == SingletonMonoBehaviour<GlobalObject>.Instance.CurrentDeckId).UserDeckDetails;

        var oldCharacters = Positions
            .GroupJoin(userDeckDetails, position => position, user => user.DeckPositionId, (position, user) => new { position, user = user.FirstOrDefault(x => x.DeckPositionId == position) })
            .Select(x => new { x.position, EquipCharacterId = x.user == null ? 0 : x.user.EquipCharacterId })
            .OrderBy(x => x.position)
            .Select(x => x.EquipCharacterId)
            .ToArray();

        var newCharacters = Positions
            .GroupJoin(CurrentUserDeckDetails, position => position, user => user.DeckPositionId, (position, user) => new { position, user = user.FirstOrDefault(x => x.DeckPositionId == position) })
            .Select(x => new { x.position, EquipCharacterId = x.user == null ? 0 : x.user.EquipCharacterId })
            .OrderBy(x => x.position)
            .Select(x => x.EquipCharacterId)
            .ToArray();

        return oldCharacters.SequenceEqual(newCharacters) == false;
    }

    /// <summary>
    /// On failure, ApiUtil.OnFail receives this method as its retry action, which posts the same
    /// ParamPosition again.
    /// </summary>
    public void RequestApiPositionChange()
    {
        ObservableAPI.PostApiAsync("api/PartyApi/ChangeMember", ParamPosition)
            .Subscribe(_ => OnSuccessChangePosition(), ex => ApiUtil.OnFail(ex, RequestApiPositionChange));
    }

    /// <summary>
    /// Rebuilds the cached deck from the members that were sent, not from the response body, so the
    /// cache matches ParamPosition.
    /// </summary>
    private void OnSuccessChangePosition()
    {
        var userEquipCharacters = SingletonMonoBehaviour<GlobalObject>.Instance.UserEquipCharacters;

        var userDeck = SingletonMonoBehaviour<GlobalObject>.Instance.UserDecks.First(x => x.DeckId == ParamPosition.DeckId);
        var userDeckDetailList = new List<UserDeckDetailDto>();

        ParamPosition.PartyMembers.ForEach(x =>
        {
            // Null for an empty slot (id 0) or for an id missing from UserEquipCharacters.
            var userEquipCharacter = userEquipCharacters.FirstOrDefault(equip => x.EquipCharacterId == equip.Id);

            userDeckDetailList.Add(new UserDeckDetailDto
            {
                DeckId = SingletonMonoBehaviour<GlobalObject>.Instance.CurrentDeckId,
                DeckPositionId = x.DeckPosition,
                EquipCharacterId = x.EquipCharacterId,
                Uid = SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Uid,
                UserEquipCharacter = userEquipCharacter
            });
        });

        // Drops empty slots, so the cached deck holds only filled positions. This matches the
        // GroupJoins, which read a missing position as 0.
        userDeck.UserDeckDetails = userDeckDetailList.Where(x => x.EquipCharacterId != 0).ToArray();

        // Runs in the completion callback of NextFrame, one frame later. Returning to Idle
        // re-enables scrolling, and then the visible prefab is redrawn with the saved members.
        Observable.NextFrame().Subscribe(_ => { }, ex => { }, () =>
        {
            CurrentMode.Value = PartyDeckMode.Idle;
            _partyDeckPrefabControllers[_currentContentIndex].Set(ParamPosition.DeckId, userDeck.UserDeckDetails);

        });
    }

    /// <summary>
    /// Waits a fixed 50 seconds before the first prompt, then replays it every interval seconds (10
    /// as set in Awake). The loop never ends by itself, so callers stop it with StopCoroutine.
    /// </summary>
    private IEnumerator RepeatPlayVoice(Voice voice, float interval = 0f)
    {
        yield return new WaitForSeconds(50f);

        while (true)
        {
            gameObject.PlayVoiceOneShot(voice);
            yield return new WaitForSeconds(interval);
        }
    }

    /// <summary>
    /// Idle restores both labels and stops both blinks. Each edit mode relabels and starts blinking
    /// only its own button.
    /// </summary>
    private void SwitchButton()
    {
        switch (CurrentMode.Value)
        {
            case PartyDeckMode.Idle:
                PositionChangeButtonText.text = "配置変更";
                LeaderChangeButtonText.text = "リーダー変更";
                PositionChangeButton.GetComponent<BlinkButtonController>().StopAnimation();
                LeaderChangeButton.GetComponent<BlinkButtonController>().StopAnimation();
                break;
            case PartyDeckMode.PositionChange:
                PositionChangeButtonText.text = "配置変更完了";
                LeaderChangeButtonText.text = "リーダー変更";
                PositionChangeButton.GetComponent<BlinkButtonController>().StartAnimation();
                break;
            case PartyDeckMode.LeaderChange:
                PositionChangeButtonText.text = "配置変更";
                LeaderChangeButtonText.text = string.Join(Environment.NewLine, "リーダー変更", "完了");
                LeaderChangeButton.GetComponent<BlinkButtonController>().StartAnimation();
                break;
        }
    }

    /// <summary>
    /// Resets voice playback first, then asks the navigator to swap _currentPanel for the target.
    /// _currentPanel is updated inside the navigator callbacks so that the next switch hides the
    /// right panel.
    /// </summary>
    public void SwitchPanel(PartyDeckPanel nextPanel, UserEquipCharacterDto userEquipCharacter = null)
    {
        SingletonMonoBehaviour<GlobalObject>.Instance.VoiceDisposeAndNew();

        switch (nextPanel)
        {
            case PartyDeckPanel.Party:
                StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(new[]{ _currentPanel }, new[] { PartyPanel }, SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.PageTitle, string.Empty, onStart:() =>
                {
                    _currentPanel = PartyPanel;
                    SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.ShowGlobalFooter = true;
                }));
                break;
            case PartyDeckPanel.PartyName:
                // The first callback leads back to the party panel, the second records the name
                // panel as current, and the third fills it with the current PartyName value.
                StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(new[] { _currentPanel }, new[] { PartyNameChangePrefabController.gameObject}, "パーティ名変更", string.Empty, () =>
                {
                    SwitchPanel(PartyDeckPanel.Party);
                },
                () =>
                {
                    _currentPanel = PartyNameChangePrefabController.gameObject;
                },
                () =>
                {
                    PartyNameChangePrefabController.Set(PartyName.Value);
                }));
                break;
            // Hides the global footer. The panel's close callback switches back to Party, which
            // shows the footer again.
            case PartyDeckPanel.CharacterDetail:
                StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(new[]{ _currentPanel }, new[]{ _characterDetailPrefabController.gameObject }, "キャラクター詳細", string.Empty, onStart: () =>
                {
                    _currentPanel = _characterDetailPrefabController.gameObject;
                    SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.ShowGlobalFooter = false;
                },
                onBeforeFadeIn: () =>
                {
                    _characterDetailPrefabController.Set(userEquipCharacter, () =>
                    {
                        SwitchPanel(PartyDeckPanel.Party);
                    });
                }));
                break;
        }
    }

    /// <summary>
    /// Works only in Idle, and refuses when the current deck is in use by a raid or GvG battle. The
    /// member scene's back action reloads this scene, so the deck is redrawn from GlobalObject
    /// afterwards.
    /// </summary>
    private void OnClickMemberChange()
    {
        if (CurrentMode.Value == PartyDeckMode.Idle)
        {
            if (SingletonMonoBehaviour<GlobalObject>.Instance.UseRaidBattleDeck != null &&
                SingletonMonoBehaviour<GlobalObject>.Instance.UseRaidBattleDeck.DeckId ==
                SingletonMonoBehaviour<GlobalObject>.Instance.CurrentDeckId)
            {
                NoticeManager.Instance.CreateNoticeShort("編成できません", string.Join(Environment.NewLine,
                    "レイドバトルで使用中のため、",
                    "編成を行うことができません。"));

                return;
            }
            if (SingletonMonoBehaviour<GlobalObject>.Instance.UseGvGBattleDeck != null &&
                SingletonMonoBehaviour<GlobalObject>.Instance.UseGvGBattleDeck.DeckId ==
                SingletonMonoBehaviour<GlobalObject>.Instance.CurrentDeckId)
            {
                NoticeManager.Instance.CreateNoticeShort("編成できません", string.Join(Environment.NewLine,
                    "聖戦で使用中のため、",
                    "編成を行うことができません。"));

                return;
            }
            SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("PartyMemberChangeScene", backAction:() =>
            {
                SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("PartyDeckScene");
            });
        }
        else
        {
            // Idle was handled above, so any mode other than PositionChange here is LeaderChange.
            NoticeManager.Instance.Error(
                CurrentMode.Value != PartyDeckMode.PositionChange ? "リーダー変更中なので入れ替えできません" : "配置変更中なので入れ替えできません");
        }
    }

    /// <summary>
    /// Ignored during the tutorial and blocked for decks in battle use. In LeaderChange it shows an
    /// error. A second press in PositionChange stops the prompt and commits. From Idle it enters
    /// the mode and registers a back action that undoes it.
    /// </summary>
    private void OnClickPositionChange()
    {
        if (SingletonMonoBehaviour<GlobalObject>.Instance.IsTutorial)
        {
            return;
        }
        
        if (SingletonMonoBehaviour<GlobalObject>.Instance.UseRaidBattleDeck != null &&
            SingletonMonoBehaviour<GlobalObject>.Instance.UseRaidBattleDeck.DeckId ==
            SingletonMonoBehaviour<GlobalObject>.Instance.CurrentDeckId)
        {
            NoticeManager.Instance.CreateNoticeShort("配置変更できません", string.Join(Environment.NewLine,
                "レイドバトルで使用中のため、",
                "配置変更を行うことができません。"));

            return;
        }
        if (SingletonMonoBehaviour<GlobalObject>.Instance.UseGvGBattleDeck != null &&
            SingletonMonoBehaviour<GlobalObject>.Instance.UseGvGBattleDeck.DeckId ==
            SingletonMonoBehaviour<GlobalObject>.Instance.CurrentDeckId)
        {
            NoticeManager.Instance.CreateNoticeShort("配置変更できません", string.Join(Environment.NewLine,
                "聖戦で使用中のため、",
                "配置変更を行うことができません。"));

            return;
        }

        if (CurrentMode.Value == PartyDeckMode.LeaderChange)
        {
            NoticeManager.Instance.Error("リーダー変更中なのでできません");
            return;
        }
        else if(CurrentMode.Value == PartyDeckMode.PositionChange)
        {
            StopCoroutine(_repeatPlayVoiceChangePositionCoroutine);
            gameObject.StopVoice();
            ExecuteChangePosition();
        }
        else
        {
            StartCoroutine(_repeatPlayVoiceChangePositionCoroutine);
            CurrentMode.Value = PartyDeckMode.PositionChange;
            // A back action cancels the edit: it stops the prompt, resets the prefab's positions,
            // and returns to Idle without a request.
            GlobalSceneHistory.AddAction(() =>
            {
                StopCoroutine(_repeatPlayVoiceChangePositionCoroutine);
                gameObject.StopVoice();
                _partyDeckPrefabControllers[_currentContentIndex].InitPosition();
                CurrentMode.Value = PartyDeckMode.Idle;
            });
        }
    }

    /// <summary>
    /// Mirrors OnClickPositionChange for the leader, with the two modes swapped.
    /// </summary>
    private void OnClickLeaderChange()
    {
        if (SingletonMonoBehaviour<GlobalObject>.Instance.IsTutorial)
        {
            return;
        }

        if (SingletonMonoBehaviour<GlobalObject>.Instance.UseRaidBattleDeck != null &&
            SingletonMonoBehaviour<GlobalObject>.Instance.UseRaidBattleDeck.DeckId ==
            SingletonMonoBehaviour<GlobalObject>.Instance.CurrentDeckId)
        {
            NoticeManager.Instance.CreateNoticeShort("リーダー変更できません", string.Join(Environment.NewLine,
                "レイドバトルで使用中のため、",
                "リーダー変更を行うことができません。"));

            return;
        }
        if (SingletonMonoBehaviour<GlobalObject>.Instance.UseGvGBattleDeck != null &&
            SingletonMonoBehaviour<GlobalObject>.Instance.UseGvGBattleDeck.DeckId ==
            SingletonMonoBehaviour<GlobalObject>.Instance.CurrentDeckId)
        {
            NoticeManager.Instance.CreateNoticeShort("リーダー変更できません", string.Join(Environment.NewLine,
                "聖戦で使用中のため、",
                "リーダー変更を行うことができません。"));

            return;
        }

        if (CurrentMode.Value == PartyDeckMode.PositionChange)
        {
            NoticeManager.Instance.Error("配置変更中なのでできません");
            return;
        }
        else if (CurrentMode.Value == PartyDeckMode.LeaderChange)
        {
            StopCoroutine(_repeatPlayVoiceChangeLeaderCoroutine);
            gameObject.StopVoice();
            ExecuteChangeLeader();
        }
        else
        {
            StartCoroutine(_repeatPlayVoiceChangeLeaderCoroutine);
            CurrentMode.Value = PartyDeckMode.LeaderChange;
            GlobalSceneHistory.AddAction(() =>
            {
                StopCoroutine(_repeatPlayVoiceChangeLeaderCoroutine);
                gameObject.StopVoice();
                _partyDeckPrefabControllers[_currentContentIndex].InitPosition();
                CurrentMode.Value = PartyDeckMode.Idle;
            });
        }
    }

    /// <summary>
    /// Renaming is only offered in Idle; presses in either edit mode do nothing.
    /// </summary>
    private void OnClickPartyNameChange()
    {
        if (CurrentMode.Value == PartyDeckMode.Idle)
        {
            SwitchPanel(PartyDeckPanel.PartyName);
        }
    }

    /// <summary>
    /// Meant to run once, after the scroll view is built. Running it again would add the button
    /// listeners a second time.
    /// </summary>
    private void AddEventAndMonitoring()
    {
        MemberChangeButton.onClick.AddListener(OnClickMemberChange);
        PositionChangeButton.onClick.AddListener(OnClickPositionChange);
        LeaderChangeButton.onClick.AddListener(OnClickLeaderChange);
        PartyNameChangeButton.onClick.AddListener(OnClickPartyNameChange);
        // PartyName is seeded from the shown deck before any panel can read it.
        PartyNameText.text = PartyName.Value = SingletonMonoBehaviour<GlobalObject>.Instance.UserDecks.First(x => x.DeckId == CurrentDeckId.Value).Name;
        // A rename made on the name panel shows on the party panel too.
        PartyName.Subscribe(x => PartyNameText.text = x).AddTo(this);

        // Each mode change relabels the buttons and locks the scroll view outside Idle. Errors are
        // ignored.
        CurrentMode.Subscribe(currentMode =>
        {
            SwitchButton();
            UIScrollViewController.SetActiveScrollView(currentMode == PartyDeckMode.Idle);
        }, ex => { });

        // On each page change it stores the index, writes index plus one into GlobalObject and
        // CurrentDeckId, and then calls SetUserStatus.
        UIScrollViewController.CurrentContent.Subscribe(currentContent =>
        {
            _currentContentIndex = currentContent;
            SingletonMonoBehaviour<GlobalObject>.Instance.CurrentDeckId = _currentContentIndex + 1;
            CurrentDeckId.Value = SingletonMonoBehaviour<GlobalObject>.Instance.CurrentDeckId;
            SetUserStatus();
        }, ex => { }).AddTo(ScrollViewDisposable);

        // ObserveEveryValueChanged checks both flags each frame and emits only when the pair
        // changes.
        UIScrollViewController.ObserveEveryValueChanged(x => new
        {
            IsDragging = x.IsDragging.Value,
            IsMoving = x.IsMoving.Value,
        }).Subscribe(x =>
        {
            // While the pages move, both edit buttons are off and dimmed, so an edit cannot start
            // on a deck that is changing.
            if (x.IsDragging == true ||
                x.IsMoving == true)
            {
                PositionChangeButton.enabled = false;
                _positionChangeButtonCanvasGroup.alpha = 0.5f;
                LeaderChangeButton.enabled = false;
                _leaderChangeButtonCanvasGroup.alpha = 0.5f;
            }
            else
            {
                PositionChangeButton.enabled = true;
                _positionChangeButtonCanvasGroup.alpha = 1.0f;

                // The leader button is enabled only on deck 1. Every other deck keeps it dimmed
                // even when the view is idle.
                if (SingletonMonoBehaviour<GlobalObject>.Instance.CurrentDeckId == 1)
                {
                    LeaderChangeButton.enabled = true;
                    _leaderChangeButtonCanvasGroup.alpha = 1.0f;
                }
                else
                {
                    LeaderChangeButton.enabled = false;
                    _leaderChangeButtonCanvasGroup.alpha = 0.5f;
                }
            }
        }, ex => { }).AddTo(ScrollViewDisposable);
    }

    /// <summary>
    /// On failure, ApiUtil.OnFail gets this method as its retry action, which resends the same
    /// ParamLeader.
    /// </summary>
    public void ChangeLeader()
    {
        ObservableAPI.PostApiAsync("api/PartyApi/ChangeLeader", ParamLeader)
            .Subscribe(a => OnSuccessChangeLeader(), ex => ApiUtil.OnFail(ex, ChangeLeader));
    }

    /// <summary>
    /// Reads the new leader from the cached deck by NextPositionId and copies its equip id into
    /// UserInfo. This expects a member in that slot, because the lookup result is used without a
    /// null check.
    /// </summary>
    private void OnSuccessChangeLeader()
    {
        var userDeck = SingletonMonoBehaviour<GlobalObject>.Instance.UserDecks.First(x => x.DeckId == ParamLeader.DeckId);

        var userEquipCharacter = userDeck.UserDeckDetails.FirstOrDefault(x => (int) x.DeckPositionId == ParamLeader.NextPositionId);
        SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.LeaderEquipId = userEquipCharacter.EquipCharacterId;

        // One frame later it returns to Idle and clears the leader selection on the visible deck.
        Observable.NextFrame().Subscribe(a => { }, ex => { }, () =>
        {
            CurrentMode.Value = PartyDeckMode.Idle;
            _partyDeckPrefabControllers[_currentContentIndex].InitSelectIcon();
        });
    }
}
