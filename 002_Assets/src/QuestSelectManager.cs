/*
 * Drives the quest selection screen as a chain of panels: mode, then type or schedule, stage,
 * area, helper, deck, and finally either a solo battle or a multiplayer room that is recruited or
 * joined. Each handler records one choice in a Selected* property and asks
 * GlobalNavigatorController to swap panels, so later steps read the choices made earlier. The
 * multiplayer path builds on a MultiQuestPhotonManager created in Start. ConnectPhotonLobby
 * attaches its lobby, room and event components and waits for the connection before rooms are
 * created or searched. Loading overlays are started at the beginning of a sequence and ended by a
 * coroutine that runs after the panel switch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Components.MultiQuestSceneName.PhotonVersion;
using Assets.Scripts.Components.QuestScene.Common;
using Assets.Scripts.Core;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using Burst.Shared.Common;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.MultiQuest;
using Burst.Shared.Dto.Quest;
using Burst.Shared.Dto.User;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public partial class QuestSelectManager : SingletonMonoBehaviour<QuestSelectManager>
{
    /// <summary>
    /// Loads the battle: OnLoad for solo and OnLoadMultiQuest for multi, and the host builds its
    /// multi battle parameter here; its GameObject is destroyed in OnDestroy along with this
    /// manager.
    /// </summary>
    public BattleApiController BattleApi;

    /// <summary>
    /// Each panel controller supplies the Title, SubTitle and BackButtonAction that are handed to
    /// the navigator whenever that panel is switched in.
    /// </summary>
    public QuestModeSelectController QuestModeSelect;
    public QuestTypeSelectController QuestTypeSelect;
    public EventScheduleController EventSchedule;
    public MainQuestSelectController MainQuestSelect;
    public MainAreaSelectController MainAreaSelect;
    public EventQuestSelectController EventQuestSelect;
    public EventAreaSelectController EventAreaSelect;

    /// <summary>
    /// QuestSelectDeckSelect is the deck step shared by all three modes: solo reaches it after the
    /// helper or area step, recruit after the area step, and join straight from mode selection.
    /// </summary>
    public QuestHelperSelectController QuestHelperSelect;
    public QuestSelectDeckSelectController QuestSelectDeckSelect;
    public MultiRecruitTypeSelectController MultiRecruitTypeSelect;
    public MultiJoinRecruitSelectController MultiJoinRecruitSelect;
    public MultiRecruitRoomController MultiRecruitRoom;
    /// <summary>
    /// One popup serves both pass-code dialogs; each dialog rebuilds it with CreateInputPanel, and
    /// its disable event stops the voice started for that dialog.
    /// </summary>
    public InputPopupController InputPopupController;
    /// <summary>
    /// Loads quests, the event schedule and banners, and keeps the QuestSelectDto whose helper and
    /// stage lists are read by OnSelectArea and CreatePhotonRoom.
    /// </summary>
    public QuestSelectApiController QuestSelectApi;
    /// <summary>
    /// Instantiated once in Start as a child of this object and kept hidden until
    /// ShowCharacterDetail switches to it.
    /// </summary>
    public GameObject CharacterDetailPrefab;
    public LocationServiceManager LocationService;

    /// <summary>
    /// Assigned in Start; CreatePhotonRoom reads decks through it, while most other methods go to
    /// the GlobalObject singleton directly.
    /// </summary>
    public GlobalObject GlobalObject { get; protected set; }
    /// <summary>
    /// Created in Start only after a one-frame wait; the multi handlers dereference it and its
    /// Lobby and Room without null checks, so they rely on Start having reached that point.
    /// </summary>
    public MultiQuestPhotonManager MultiQuestPhotonManager { get; protected set; }
    /// <summary>
    /// Host object for the lobby, room and event components; ConnectPhotonLobby replaces it when
    /// Photon is not connected.
    /// </summary>
    public GameObject PhotonLobby { get; set; }
    public CharacterDetailPrefabController CharacterDetail { get; protected set; }
    private RecoverApController _recoverAp = null;
    private IDisposable _voiceRecruitRoom;
    /// <summary>
    /// Created lazily on first read as a new "RecoverAp" GameObject and reused afterwards, so the
    /// object only exists once the player has come up short on AP.
    /// </summary>
    public RecoverApController RecoverAp
    {
        get
        {
            return _recoverAp ?? (_recoverAp = new GameObject("RecoverAp").AddComponent<RecoverApController>());
        }
    }
    public bool IsQuestTutorial { get; set; }
    public Dictionary<int, EventQuestData> EventPushData { get; set; }

    /// <summary>
    /// SelectedQuestMode decides the branches taken in OnSelectArea, OnSelectDeck,
    /// AppendQuestModeToTitle and OnLoadBattleScene.
    /// </summary>
    public QuestMode SelectedQuestMode { get; protected set; }
    public QuestType SelectedQuestType { get; protected set; }
    public MultiJoinType SelectedMultiJoinType { get; protected set; }
    /// <summary>
    /// Set to null when either multi mode is chosen; in solo it is passed to BattleApi.OnLoad.
    /// </summary>
    public QuestHelperDto SelectedHelper { get; protected set; }
    /// <summary>
    /// Written by OnSelectArea only after the AP check passes; CreatePhotonRoom reads its StageId
    /// and NeedTicketId to find the stage name.
    /// </summary>
    public QuestMasterDto SelectedQuest { get; set; }
    /// <summary>
    /// Written by OnSelectDeck only after the cost check; used to create the room, to join a room
    /// and as a guest's own deck in the battle parameter.
    /// </summary>
    public int SelectedDeckId { get; set; }
    /// <summary>
    /// Null when rooms are searched without a pass code; copied to MultiQuestPhotonManager when a
    /// multi battle loads.
    /// </summary>
    public string InputPassCode { get; set; }
    public GvGSanctuaryType SelectedSanctuaryType { get; protected set; }
    /// <summary>
    /// True while a request runs; the deck select screen turns the back button and key off then.
    /// </summary>
    public ReactiveProperty<bool> IsProcessing { get; } = new BoolReactiveProperty();

    /// <summary>
    /// Runs as a coroutine so the setup can wait one frame before creating MultiQuestPhotonManager.
    /// </summary>
    private IEnumerator Start()
    {
        if (SingletonMonoBehaviour<GlobalObject>.Instance.IsTutorial)
        {
            // The tutorial flag is true only in tutorial mode with status QuestTop; canvas
            // interaction is turned off here and left to the tutorial steps started later.
            IsQuestTutorial = SingletonMonoBehaviour<GlobalObject>.Instance.TutorialUser.TutorialStatus == TutorialState.QuestTop;
            if (IsQuestTutorial)
                SingletonMonoBehaviour<TutorialStateManager>.Instance.SwitchCanvasGroupInteractable(false);
        }

        GlobalObject = SingletonMonoBehaviour<GlobalObject>.Instance;
        SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.PageTitle = QuestModeSelect.Title;
        SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.PageSubTitle = QuestModeSelect.SubTitle;
        // StartCoroutineContinue runs ShowScene to its end first, so the mode-selection tutorial
        // step starts only once the scene is shown.
        this.StartCoroutineContinue(
            SingletonMonoBehaviour<GlobalNavigatorController>.Instance.ShowScene(),
            this.ConvertToCoroutine(() =>
            {
                if (IsQuestTutorial)
                    SingletonMonoBehaviour<TutorialStateManager>.Instance.StartTutorial(ClientTutorialState.クエストモード選択);
            }));

        // worldPositionStays false keeps the prefab's own local layout under this object;
        // SetAsLastSibling draws it above the other panels.
        var characterDetailObject = Instantiate(CharacterDetailPrefab, Vector3.zero, Quaternion.identity);
        characterDetailObject.transform.SetParent(transform, false);
        characterDetailObject.transform.SetAsLastSibling();
        CharacterDetail = characterDetailObject.GetComponent<CharacterDetailPrefabController>();
        characterDetailObject.SetActive(false);
        QuestSelectApi.OnLoadEventBanner();
        yield return new WaitForEndOfFrame();

        // Created only after the end-of-frame wait above, so any multi handler called earlier
        // would find this property null.
        MultiQuestPhotonManager = new GameObject("MultiQuestPhotonManager").AddComponent<MultiQuestPhotonManager>();
        if (SingletonMonoBehaviour<GlobalObject>.Instance.ShouldRecommendReviewForQuest)
            GlobalNavigatorController.RecommendReview();
    }

    private void OnDestroy()
    {
        // Records this scene in the history, then removes BattleApi's object; the Unity bool check
        // skips an object that is already destroyed.
        GlobalSceneHistory.AddHistory("QuestSelectScene", null);
        if (BattleApi)
            Destroy(BattleApi.gameObject);
        base.OnDestroy();
    }

    /// <summary>
    /// An empty or null title is replaced by a label picked from SelectedQuestType, with the
    /// generic label for any other type (OnSelectQuestMode resets the type to its default). ソロ gets
    /// one suffix and both multi modes get the other; for example type メイン with mode マルチ参加 gives
    /// "メインクエスト（マルチ）".
    /// </summary>
    public string AppendQuestModeToTitle(string title = "")
    {
        if (string.IsNullOrEmpty(title))
        {
            title = "クエスト";
            switch (SelectedQuestType)
            {
                case QuestType.メイン:
                    title = "メインクエスト";
                    break;
                case QuestType.イベント:
                    title = "イベントクエスト";
                    break;
                case QuestType.聖域:
                    title = "聖域クエスト";
                    break;
            }
        }

        return SelectedQuestMode == QuestMode.ソロ ? title + "（ソロ）" : title + "（マルチ）";
    }

    /// <summary>
    /// Hides the calling panel and shows its PreviousController with that controller's title,
    /// subtitle and back action; PreviousController must be set.
    /// </summary>
    public void OnGoBack(AbstractQuestSelectController selfQuestSelectController)
    {
        StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(
            new[] { selfQuestSelectController.gameObject },
            new[] { selfQuestSelectController.PreviousController.gameObject },
            selfQuestSelectController.PreviousController.Title,
            selfQuestSelectController.PreviousController.SubTitle,
            selfQuestSelectController.PreviousController.BackButtonAction));
    }

    /// <summary>
    /// Switches the given panel out for the character detail and hides the footer. The detail is
    /// filled after the switch, and its close callback returns through SwitchPanel(nextPanel).
    /// </summary>
    public void ShowCharacterDetail(GameObject panel, UserEquipCharacterDto userEquipCharacter, Panel nextPanel)
    {
        var nextPanelAction = new UnityAction(() => CharacterDetail.Set(userEquipCharacter, () => SwitchPanel(nextPanel)));

        var hideFooter = new UnityAction(() => SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.ShowGlobalFooter = false);
        var setCharacterDetail = new UnityAction(nextPanelAction);
        StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(
            new[] { panel },
            new[] { CharacterDetail.gameObject },
            "キャラクター詳細",
            string.Empty,
            null,
            hideFooter,
            setCharacterDetail));
    }

    /// <summary>
    /// Maps a Panel value to the controller that the character detail returns to; any other value
    /// throws ArgumentOutOfRangeException. The footer hidden by ShowCharacterDetail is shown again
    /// after the switch.
    /// </summary>
    public void SwitchPanel(Panel nextPanel)
    {
        AbstractQuestSelectController beforePanel;
        switch (nextPanel)
        {
            case Panel.QuestHelper:
                beforePanel = QuestHelperSelect;
                break;
            case Panel.MultiJoinRecruit:
                beforePanel = MultiJoinRecruitSelect;
                break;
            case Panel.MultiRecruitRoom:
                beforePanel = MultiRecruitRoom;
                break;
            default:
                throw new ArgumentOutOfRangeException("nextPanel");
        }

        StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(
            new[] { CharacterDetail.gameObject },
            new[] { beforePanel.gameObject },
            beforePanel.Title,
            beforePanel.SubTitle,
            beforePanel.BackButtonAction,
            () => SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.ShowGlobalFooter = true));
    }

    /// <summary>
    /// Refuses to continue while the owned characters exceed the limit. Otherwise it stores the
    /// mode, resets the quest type and routes: solo and recruit go to type selection, while join
    /// goes straight to deck selection because the quest will come from the room joined.
    /// </summary>
    public virtual void OnSelectQuestMode(QuestMode mode)
    {
        // Equal counts pass; with MaxCharacterCount 100, owning 100 continues and owning 101 shows
        // the over-limit notice.
        if (SingletonMonoBehaviour<GlobalObject>.Instance.UserEquipCharacters.Count() > SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.MaxCharacterCount)
        {
            CharacterOverNoticeManager.Instance.Create();
            return;
        }
        // Appending an empty string turns the enum value into its name for storage.
        SingletonMonoBehaviour<GlobalObject>.Instance.LastSelectedQuestMode = mode + string.Empty;
        SelectedQuestType = default(QuestType);
        SelectedQuestMode = mode;

        switch (mode)
        {
            case QuestMode.ソロ:
                var startTutorial = new UnityAction(() =>
                {
                    if (IsQuestTutorial)
                        SingletonMonoBehaviour<TutorialStateManager>.Instance.StartTutorial(ClientTutorialState.クエストタイプ選択);
                });
                StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(
                    new[] { QuestModeSelect.gameObject },
                    new[] { QuestTypeSelect.gameObject },
                    QuestTypeSelect.Title,
                    QuestTypeSelect.SubTitle,
                    QuestTypeSelect.BackButtonAction,
                    null,
                    null,
                    startTutorial));
                break;

            case QuestMode.マルチ募集:
                SelectedHelper = null;
                StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(
                    new[] { QuestModeSelect.gameObject },
                    new[] { QuestTypeSelect.gameObject },
                    QuestTypeSelect.Title,
                    QuestTypeSelect.SubTitle,
                    QuestTypeSelect.BackButtonAction));
                break;

            case QuestMode.マルチ参加:
                SelectedHelper = null;
                StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(
                    new[] { QuestModeSelect.gameObject },
                    new[] { QuestSelectDeckSelect.gameObject },
                    QuestSelectDeckSelect.Title,
                    QuestSelectDeckSelect.SubTitle,
                    QuestSelectDeckSelect.BackButtonAction));
                break;
        }
    }

    /// <summary>
    /// The panel switch is the callback given to OnLoadQuest, so it runs after the quests for the
    /// type have been loaded. Only イベント and メイン switch panels in this callback; any other type,
    /// such as 聖域, makes no switch here.
    /// </summary>
    public void OnSelectQuestType(QuestType questType)
    {
        SingletonMonoBehaviour<GlobalObject>.Instance.LastSelectedQuestType = questType + string.Empty;
        SelectedQuestType = questType;
        var action = new UnityAction(
            () =>
            {
                switch (questType)
                {
                    case QuestType.イベント:
                        StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(
                            new[] { QuestTypeSelect.gameObject },
                            new[] { EventQuestSelect.gameObject },
                            EventQuestSelect.Title,
                            EventQuestSelect.SubTitle,
                            EventQuestSelect.BackButtonAction));
                        break;
                    case QuestType.メイン:
                        var startTutorial = new UnityAction(() =>
                        {
                            if (IsQuestTutorial)
                                SingletonMonoBehaviour<TutorialStateManager>.Instance.StartTutorial(ClientTutorialState.クエストステージ選択);
                        });
                        StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(
                            new[] { QuestTypeSelect.gameObject },
                            new[] { MainQuestSelect.gameObject },
                            MainQuestSelect.Title,
                            MainQuestSelect.SubTitle,
                            MainQuestSelect.BackButtonAction,
                            null,
                            null,
                            startTutorial));
                        break;
                }
            });
        QuestSelectApi.OnLoadQuest(questType, action);
    }

    /// <summary>
    /// Loads the event schedule first, then switches from type selection to the schedule panel in
    /// the callback.
    /// </summary>
    public void OnSelectSchedule()
    {
        var action = new UnityAction(
            () =>
            {
                StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(
                    new[] { QuestTypeSelect.gameObject },
                    new[] { EventSchedule.gameObject },
                    EventSchedule.Title,
                    EventSchedule.SubTitle,
                    EventSchedule.BackButtonAction));
            });
        QuestSelectApi.OnLoadEventSchedule(action);
    }

    public void OnSelectMainQuestStage(StageMasterDto stageMaster)
    {
        SingletonMonoBehaviour<GlobalObject>.Instance.LastSelectedStageName = stageMaster.Name;
        // The stage id is handed to the area panel before the switch, so the panel knows which
        // stage's areas to list.
        MainAreaSelect.StageId = stageMaster.StageId;
        var startTutorial = new UnityAction(
            () =>
            {
                if (IsQuestTutorial)
                    SingletonMonoBehaviour<TutorialStateManager>.Instance.StartTutorial(ClientTutorialState.クエストエリア選択);
            });
        StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(
            new[] { MainQuestSelect.gameObject },
            new[] { MainAreaSelect.gameObject },
            MainAreaSelect.Title,
            MainAreaSelect.SubTitle,
            MainAreaSelect.BackButtonAction,
            null,
            null,
            startTutorial));
    }

    /// <summary>
    /// Computes the AP cost, stops when the player cannot pay, then stores the quest and picks the
    /// next panel from the mode and the available helpers.
    /// </summary>
    public void OnSelectArea(QuestMasterDto questMaster)
    {
        SingletonMonoBehaviour<GlobalObject>.Instance.LastSelectedAreaName = questMaster.Name;
        var userInfo = SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo;

        var needApPoint = questMaster.ActionPoint;
        // The bonus rate only changes the cost when its category is 消費Apx倍 and its end date is
        // later than the NTP time; the cast truncates, so a cost of 15 with rate 0.5 becomes 7.
        if (questMaster.QuestBonusRateMaster != null &&
            questMaster.QuestBonusRateMaster.Category == BattleConstBase.QuestBonusRateCategory.消費Apx倍 &&
            questMaster.QuestBonusRateMaster.EndDate > SingletonMonoBehaviour<NtpDateTime>.Instance.Now)
            needApPoint = (int)(questMaster.ActionPoint * questMaster.QuestBonusRateMaster.BonusRate);

        // When AP falls short, the quest is not stored. If AP is already at or above its maximum,
        // for example 50 of 50 against a cost of 60, recovery cannot help and a notice is shown.
        // Otherwise a recovery prompt is offered only when CheckDiamond returns true.
        if (userInfo.ActionPoint < needApPoint)
        {
            if (userInfo.ActionPoint >= userInfo.MaxActionPoint)
            {
                NoticeManager.Instance.CreateNoticeShort
                (
                    "AP上限値不足",
                    string.Format
                    (
                        "このクエストをするためのAPが{0}不足しています。{1}Rankを上げて{2}AP上限値を増やしましょう！",
                        Environment.NewLine,
                        Environment.NewLine,
                        Environment.NewLine
                    ),
                    "OK"
                );
                return;
            }
            if (RecoverAp.CheckDiamond())
            {
                RecoverAp.ConfirmRecoveryAp();
                return;
            }
            return;
        }

        SelectedQuest = questMaster;
        if (SelectedQuestMode == QuestMode.ソロ)
        {
            // Only helpers with a leader character count; a null list and a list with none of them
            // both skip the helper step.
            var helpers = QuestSelectApi.QuestSelectDto.QuestHelperDtos != null
                ? QuestSelectApi.QuestSelectDto.QuestHelperDtos.Where(x => x.LeaderCharacter != null).ToArray()
                : null;
            if (helpers != null && helpers.Any())
            {
                var startTutorial = new UnityAction(() =>
                {
                    if (IsQuestTutorial)
                        SingletonMonoBehaviour<TutorialStateManager>.Instance.StartTutorial(ClientTutorialState.クエスト助っ人選択);
                });

                // The panel hidden depends on the type: メイン hides the main area panel, and any
                // other type hides the event area panel.
                StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(
                    new[] { SelectedQuestType != QuestType.メイン ? EventAreaSelect.gameObject : MainAreaSelect.gameObject },
                    new[] { QuestHelperSelect.gameObject },
                    QuestHelperSelect.Title,
                    QuestHelperSelect.SubTitle,
                    QuestHelperSelect.BackButtonAction,
                    null,
                    null,
                    startTutorial));
            }
            else
            {
                StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(
                    new[] { SelectedQuestType != QuestType.メイン ? EventAreaSelect.gameObject : MainAreaSelect.gameObject },
                    new[] { QuestSelectDeckSelect.gameObject },
                    QuestSelectDeckSelect.Title,
                    QuestSelectDeckSelect.SubTitle,
                    QuestSelectDeckSelect.BackButtonAction));
            }
        }
        else
        {
            // Both multi modes skip the helper step and go straight to deck selection.
            StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(
                new[] { SelectedQuestType != QuestType.メイン ? EventAreaSelect.gameObject : MainAreaSelect.gameObject },
                new[] { QuestSelectDeckSelect.gameObject },
                QuestSelectDeckSelect.Title,
                QuestSelectDeckSelect.SubTitle,
                QuestSelectDeckSelect.BackButtonAction));
        }
    }

    /// <summary>
    /// Entering from a banner skips type selection, so the type is forced to イベント and the panel
    /// hidden is the type select panel instead of the event quest list.
    /// </summary>
    public void OnSelectEventStage(EventQuestSelectPrefabController selfPrefabController, EventStageMasterDto eventStageMaster, bool isBanner = false)
    {
        if (isBanner)
        {
            SingletonMonoBehaviour<GlobalObject>.Instance.LastSelectedQuestType = QuestType.イベント + string.Empty;
            SelectedQuestType = QuestType.イベント;
        }
        SingletonMonoBehaviour<GlobalObject>.Instance.LastSelectedStageName = eventStageMaster.Name;
        // The area panel gets the event stage before it is shown.
        EventAreaSelect.EventStageMaster = eventStageMaster;

        StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(
            new[] { !isBanner ? EventQuestSelect.gameObject : QuestTypeSelect.gameObject },
            new[] { EventAreaSelect.gameObject },
            EventAreaSelect.Title,
            EventAreaSelect.SubTitle,
            EventAreaSelect.BackButtonAction));
    }

    /// <summary>
    /// Stores the chosen helper, then goes to deck selection and starts the party tutorial step
    /// when in the tutorial.
    /// </summary>
    public void OnSelectHelper(QuestHelperDto helper)
    {
        SelectedHelper = helper;
        var startTutorial = new UnityAction(() =>
        {
            if (IsQuestTutorial)
                SingletonMonoBehaviour<TutorialStateManager>.Instance.StartTutorial(ClientTutorialState.クエストパーティ選択);
        });
        StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(
            new[] { QuestHelperSelect.gameObject },
            new[] { QuestSelectDeckSelect.gameObject },
            QuestSelectDeckSelect.Title,
            QuestSelectDeckSelect.SubTitle,
            QuestSelectDeckSelect.BackButtonAction,
            null,
            null,
            startTutorial));
    }

    /// <summary>
    /// An unknown deck id returns silently. The deck cost is the sum of each character's master
    /// Cost, and only a total above MaxDeckCost is refused; costs 10, 12 and 8 against a limit of
    /// 30 pass.
    /// </summary>
    public void OnSelectDeck(int deckId, MultiJoinType multiJoinType = MultiJoinType.なし)
    {
        var userDeck = SingletonMonoBehaviour<GlobalObject>.Instance.UserDecks.FirstOrDefault(x => x.DeckId == deckId);
        if (userDeck == null) return;

        var deckTotalCost = userDeck.UserDeckDetails.Sum(x => x.UserEquipCharacter.CharacterMasterDto.Cost);
        if (deckTotalCost > SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.MaxDeckCost)
        {
            // Registers a history action that cancels the notice, alongside showing it.
            GlobalSceneHistory.AddAction(() =>
            {
                NoticeManager.Instance.OnClickCancel();
            });
            NoticeManager.Instance.CreateNoticeShort
            (
                "コストオーバー",
                string.Join(
                Environment.NewLine,
                new[]
                {
                    "パーティのコスト上限を超えています。"
                }),
                "OK"
            );
            return;
        }

        // Stored only after the cost check, so a refused deck leaves the previous choice in place.
        SelectedDeckId = deckId;
        SelectedMultiJoinType = multiJoinType;

        // Solo loads the battle at once with a null parameter; recruit moves to recruit type
        // selection; join opens the pass-code dialog for ルーム検索 and otherwise searches rooms
        // without a pass code.
        switch (SelectedQuestMode)
        {
            case QuestMode.ソロ:
                OnLoadBattleScene(null);
                break;
            case QuestMode.マルチ募集:
                StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(
                    new[] { QuestSelectDeckSelect.gameObject },
                    new[] { MultiRecruitTypeSelect.gameObject },
                    MultiRecruitTypeSelect.Title,
                    MultiRecruitTypeSelect.SubTitle,
                    MultiRecruitTypeSelect.BackButtonAction));
                break;
            case QuestMode.マルチ参加:
                if (multiJoinType == MultiJoinType.ルーム検索)
                {
                    OnShowMultiJoinInputPassCode();
                }
                else
                {
                    OnSearchRecruitRoom(null);
                }
                break;
        }
    }

    public void OnLeaveRecruitRoom()
    {
        // Leaves the room through the room component created in ConnectPhotonLobby.
        MultiQuestPhotonManager.Room.LeaveRoom();
    }

    /// <summary>
    /// A host goes back to recruit type selection to set up another room, while a guest goes back
    /// to deck selection.
    /// </summary>
    public void OnDestroyRecruitRoom(bool isHost)
    {
        if (isHost)
        {
            StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(
                 new[] { MultiRecruitRoom.gameObject },
                 new[] { MultiRecruitTypeSelect.gameObject },
                 MultiRecruitTypeSelect.Title,
                 MultiRecruitTypeSelect.SubTitle,
                 MultiRecruitTypeSelect.BackButtonAction));
        }
        else
        {
            StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(
                new[] { MultiRecruitRoom.gameObject },
                new[] { QuestSelectDeckSelect.gameObject },
                QuestSelectDeckSelect.Title,
                QuestSelectDeckSelect.SubTitle,
                QuestSelectDeckSelect.BackButtonAction));
        }
    }

    /// <summary>
    /// Waits one frame, then each frame until the lobby has received its first room list update,
    /// and only then searches.
    /// </summary>
    public IEnumerator SearchRoom()
    {
        yield return new WaitForEndOfFrame();
        while (!MultiQuestPhotonManager.Lobby.IsFirstReceivedOnReceivedRoomListUpdate)
            yield return null;

        MultiQuestPhotonManager.Lobby.SearchRoom();
    }

    /// <summary>
    /// Starts loading, searches again, rebuilds the list buttons, and ends loading 0.8 seconds
    /// after the buttons are built.
    /// </summary>
    public void OnReSearchRecruitRoom()
    {
        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.StartLoading(false);
        MultiQuestPhotonManager.Lobby.SearchRoom();
        var createButton = MultiJoinRecruitSelect.CreateButton();
        var endLoading = this.WaitCoroutine(new WaitForSeconds(0.8f), () => SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading());
        this.StartCoroutineContinue(createButton, endLoading);
    }

    /// <summary>
    /// Runs in order: connect to the lobby, create the room, switch to the room panel, end loading.
    /// The room panel is initialised with the quest and pass code before it is shown.
    /// </summary>
    public void OnRecruit(string passCode)
    {
        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.StartLoading(false);
        InputPassCode = passCode;
        MultiRecruitRoom.Init(SelectedQuest, passCode);
        var switchPanel = SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(
            new[] { MultiRecruitTypeSelect.gameObject },
            new[] { MultiRecruitRoom.gameObject },
            MultiRecruitRoom.Title,
            MultiRecruitRoom.SubTitle,
            MultiRecruitRoom.BackButtonAction);
        // Loading ends one end-of-frame after the panel switch has finished.
        var endLoading = this.WaitCoroutine(new WaitForEndOfFrame(), () => SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading());
        var routine = CreatePhotonRoom(new[] { switchPanel, endLoading });
        this.StartCoroutineContinue(ConnectPhotonLobby(), routine);
    }

    /// <summary>
    /// Searches the rooms carrying passCode (null: the rooms nearby, of friends or of the team)
    /// once the lobby is entered, then shows the list.
    /// </summary>
    public void OnSearchRecruitRoom(string passCode)
    {
        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.StartLoading(false);
        InputPassCode = passCode;
        var switchPanel = SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(
            new[] { QuestSelectDeckSelect.gameObject },
            new[] { MultiJoinRecruitSelect.gameObject },
            MultiJoinRecruitSelect.Title,
            MultiJoinRecruitSelect.SubTitle,
            MultiJoinRecruitSelect.BackButtonAction);
        var endLoading = this.WaitCoroutine(new WaitForEndOfFrame(), () => SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading());
        // Runs the four routines one after another: connect, search, show the list, end loading.
        this.StartCoroutineContinue(ConnectPhotonLobby(), SearchRoom(), switchPanel, endLoading);
    }

    /// <summary>
    /// When TryJoinRoom fails, nothing else changes and no loading overlay is started.
    /// </summary>
    public void OnJoinRecruitRoom(MultiQuestRoomParameter room)
    {
        if (!MultiQuestPhotonManager.Room.TryJoinRoom(room, SelectedDeckId))
            return;

        // The stage and area names come from the joined room, since a joining player never chose a
        // quest themselves.
        SingletonMonoBehaviour<GlobalObject>.Instance.LastSelectedStageName = room.StageName;
        SingletonMonoBehaviour<GlobalObject>.Instance.LastSelectedAreaName = room.QuestMaster.Name;

        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.StartLoading(false);
        MultiRecruitRoom.Init(room.QuestMaster, room.PassCode);
        var switchPanel = SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(
            new[] { MultiJoinRecruitSelect.gameObject },
            new[] { MultiRecruitRoom.gameObject },
            MultiRecruitRoom.Title,
            MultiRecruitRoom.SubTitle,
            MultiRecruitRoom.BackButtonAction);
        var endLoading = this.WaitCoroutine(new WaitForEndOfFrame(), () => SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading());
        this.StartCoroutineContinue(switchPanel, endLoading);
    }

    /// <summary>
    /// Shows the member list while the host is still among them; otherwise it returns the player to
    /// the right panel and removes the room.
    /// </summary>
    public void OnShowRecruitRoomUser(List<RoomUserDto> roomUsers)
    {
        var hostUid = MultiQuestPhotonManager.Room.HostUid;
        if (roomUsers.Any(x => x.Uid == hostUid))
        {
            MultiRecruitRoom.SetData(roomUsers);
        }
        else
        {
            NoticeManager.Instance.CreateNoticeShort("募集ルーム", "ホストに切断されました", "確認");
            // IsHost is read before the Destroy below, which takes the room with it.
            OnDestroyRecruitRoom(MultiQuestPhotonManager.Room.IsHost);
            // ConnectPhotonLobby adds Room to the PhotonLobby object, so this destroys that whole
            // object, including the lobby and event components; the next ConnectPhotonLobby then
            // sees PhotonLobby as missing and builds a new one.
            Destroy(MultiQuestPhotonManager.Room.gameObject);
        }
    }

    /// <summary>
    /// Host side of starting a battle: closes the room, waits one second, captures the room users,
    /// waits another second, then builds the parameter and loads.
    /// </summary>
    public IEnumerator OnClickGoToBattle()
    {
        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.StartLoading(false);

        MultiQuestPhotonManager.Room.CloseRoom();
        yield return new WaitForSeconds(1f);

        MultiQuestPhotonManager.RoomUsers = MultiQuestPhotonManager.GetRoomUsers(MultiQuestPhotonManager.Room.GetPlayerList());
        yield return new WaitForSeconds(1f);

        var parameter = BattleApi.CreateBattleParameter(true);
        OnLoadBattleScene(parameter);

        yield return null;
    }

    /// <summary>
    /// Solo loads with SelectedHelper. In multi, the host loads with its built parameter, while a
    /// guest takes the room users from the parameter, puts its own deck id in it and waits until
    /// every player has received the battle parameter.
    /// </summary>
    public void OnLoadBattleScene(CreateBattleParameter parameter)
    {
        if (SelectedQuestMode == QuestMode.ソロ)
        {
            BattleApi.OnLoad(SelectedHelper);
        }
        else
        {
            MultiQuestPhotonManager.InputPassCode = InputPassCode;
            if (MultiQuestPhotonManager.Room.IsHost)
            {
                BattleApi.OnLoadMultiQuest(parameter);
            }
            else
            {
                MultiQuestPhotonManager.RoomUsers = parameter.RoomUsers;
                parameter.DeckId = SelectedDeckId;
                SingletonMonoBehaviour<GlobalNavigatorController>.Instance.StartLoading(false);
                StartCoroutine(ObserveReceivedBattleParameter(() => BattleApi.OnLoadMultiQuest(parameter)));
            }
        }
    }

    /// <summary>
    /// Polls the player list once a second until every player reports IsReceivedBattleParameter;
    /// All on an empty list is true, so an empty list completes at once. A null callback is
    /// skipped.
    /// </summary>
    public IEnumerator ObserveReceivedBattleParameter(Action complete)
    {
        while (true)
        {
            var players = MultiQuestPhotonManager.Room.GetPlayerList();
            if (players.All(x => x.IsReceivedBattleParameter)) break;
            yield return new WaitForSeconds(1f);
        }

        if (complete != null)
            complete();
    }

    /// <summary>
    /// Reuses a connected lobby object, replaces one that is disconnected, or creates one when
    /// missing. It then waits 0.5 seconds, waits for PhotonNetwork to report connected, adds the
    /// room and event components when no room exists, and waits until inside the lobby.
    /// </summary>
    private IEnumerator ConnectPhotonLobby()
    {
        if (PhotonLobby)
        {
            if (!PhotonNetwork.connected)
            {
                // The old object carried the room component too, so once it is destroyed the Unity
                // null check below finds no room and adds fresh room and event components.
                Destroy(PhotonLobby);
                PhotonLobby = new GameObject { name = "PhotonLobby" };
                MultiQuestPhotonManager.Lobby = PhotonLobby.gameObject.AddComponent<MultiQuestPhotonLobby>();
            }
        }
        else
        {
            PhotonLobby = new GameObject { name = "PhotonLobby" };
            MultiQuestPhotonManager.Lobby = PhotonLobby.gameObject.AddComponent<MultiQuestPhotonLobby>();
        }

        yield return new WaitForSeconds(0.5f);
        while (!PhotonNetwork.connected)
            yield return null;

        // Room and Events are added together and only once per lobby object.
        if (!MultiQuestPhotonManager.Room)
        {
            MultiQuestPhotonManager.Room = PhotonLobby.gameObject.AddComponent<MultiQuestPhotonRoom>();
            MultiQuestPhotonManager.Events = PhotonLobby.gameObject.AddComponent<MultiQuestPhotonEvents>();
        }

        while (!PhotonNetwork.insideLobby)
            yield return null;
    }

    /// <summary>
    /// Looks up the chosen deck and a stage name that depends on the type, creates the room, then
    /// runs the given routines in sequence. First throws when no entry matches.
    /// </summary>
    private IEnumerator CreatePhotonRoom(IEnumerable<IEnumerator> successRoutine)
    {
        var userDeck = GlobalObject.UserDecks.First(x => x.DeckId == SelectedDeckId);
        var stageName = string.Empty;
        var sanctuaryType = default(GvGSanctuaryType);
        switch (SelectedQuestType)
        {
            case QuestType.メイン:
                stageName = QuestSelectApi.QuestSelectDto.StageMasterDtos.First(x => x.StageId == SelectedQuest.StageId).Name;
                break;
            case QuestType.イベント:
                // An event quest with no NeedTicketId takes its name from the event stage list;
                // one with a ticket takes it from the ticket stage list.
                stageName = SelectedQuest.NeedTicketId == null
                ? QuestSelectApi.QuestSelectDto.EventStageMasterDtos.First(x => x.StageId == SelectedQuest.StageId).Name
                : QuestSelectApi.QuestSelectDto.TicketStageMasterDtos.First(x => x.StageId == SelectedQuest.StageId).Name;
                break;
            // 聖域 also sets the sanctuary type from SanctuaryTop; other types leave the name empty
            // and the sanctuary type at its default.
            case QuestType.聖域:
                stageName = QuestSelectApi.QuestSelectDto.EventStageMasterDtos.First(x => x.StageId == SelectedQuest.StageId).Name;
                sanctuaryType = QuestSelectApi.SanctuaryTop.SanctuaryType;
                break;
        }

        MultiQuestPhotonManager.Room.CreateRoom(userDeck, InputPassCode, SelectedQuest, stageName, sanctuaryType);
        yield return this.StartCoroutineContinue(successRoutine);
    }

    private void OnShowMultiJoinInputPassCode()
    {
        // Plays two voice lines and ignores their results and errors; the subscription is disposed
        // when the popup is disabled.
        var voice = InputPopupController.gameObject
            .PlayVoiceAsync(new[] { Voice.参加するルームを検索します, Voice.友達から聞いた鍵ナンバーを入力しOKボタンをタップして下さい })
            .First()
            .Subscribe((_) => { }, ex => { });

        var title = string.Format("友達に聞いた{0}{1}桁の番号を設定してください", Environment.NewLine, ClientConst.MultiPassCodeLength);
        // An invalid code returns early and leaves the popup open; a valid one is saved, used to
        // search rooms, and then the popup closes.
        Action action = () =>
        {
            var inputText = InputPopupController.InputField.text.Trim();
            var canUsePassCode = CanUsePassCode(inputText);
            if (!canUsePassCode) return;

            // Stored under a fixed PlayerPrefs key; both pass-code dialogs share that key, so the
            // last code entered in either one prefills both.
            PlayerPrefs.SetString("*zVWq&DH=h", inputText);
            OnSearchRecruitRoom(inputText);

            InputPopupController.Close();
        };
        // The field accepts integers only and is limited to MultiPassCodeLength characters.
        InputPopupController.CreateInputPanel("ルームカギ検索", title, "OK", action, "キャンセル", InputField.ContentType.IntegerNumber, ClientConst.MultiPassCodeLength);
        if (PlayerPrefs.HasKey("*zVWq&DH=h"))
            InputPopupController.InputField.text = PlayerPrefs.GetString("*zVWq&DH=h");
        InputPopupController.OnDisableAsObservable().First().Subscribe(_ => { voice.Dispose(); }, ex => { });
        InputPopupController.gameObject.SetActive(true);
    }

    /// <summary>
    /// Same dialog shape as the join dialog, but a valid code creates a recruit room through
    /// OnRecruit instead of searching.
    /// </summary>
    public void OnShowMultiRecruitInputPassCode()
    {
        var voice = InputPopupController.gameObject
            .PlayVoiceAsync(new[] { Voice.ルームに鍵ナンバーをつけます, Voice.任意の数字を設定したら友達に伝えましょう }, 0f, 2f)
            .First()
            .Subscribe((_) => { }, ex => { });

        var title = string.Format("{0}桁の番号を設定して{1}友達に伝えて下さい", ClientConst.MultiPassCodeLength, Environment.NewLine);
        Action action = () =>
        {
            var inputText = InputPopupController.InputField.text.Trim();
            var canUsePassCode = CanUsePassCode(inputText);
            if (!canUsePassCode) return;

            PlayerPrefs.SetString("*zVWq&DH=h", inputText);
            OnRecruit(inputText);

            InputPopupController.Close();
        };
        InputPopupController.CreateInputPanel("ルームカギ設定", title, "OK", action, "キャンセル", InputField.ContentType.IntegerNumber, ClientConst.MultiPassCodeLength);
        if (PlayerPrefs.HasKey("*zVWq&DH=h"))
            InputPopupController.InputField.text = PlayerPrefs.GetString("*zVWq&DH=h");
        InputPopupController.OnDisableAsObservable()
            .First()
            .Subscribe(_ => { voice.Dispose(); }, ex => { });
        InputPopupController.gameObject.SetActive(true);
    }

    /// <summary>
    /// Checks the length first and then the number format, so "12a4" with a length of 4 fails with
    /// the digits message, while "123" fails with the length message.
    /// </summary>
    private bool CanUsePassCode(string inputText)
    {
        inputText = inputText.Trim();

        if (inputText.Length != ClientConst.MultiPassCodeLength)
        {
            NoticeManager.Instance.Error(string.Format("{0}桁で入力してください。", ClientConst.MultiPassCodeLength), null, "閉じる");
            return false;
        }

        int convert;
        if (!int.TryParse(inputText, out convert))
        {
            NoticeManager.Instance.Error("数字で入力してください。", null, "閉じる");
            return false;
        }

        return true;
    }

    /// <summary>
    /// Passes both callbacks to LocationService, which decides which one runs.
    /// </summary>
    public void ValidateLocation(UnityAction succeedAction, UnityAction failedAction)
    {
        LocationService.ValidateLocation(succeedAction, failedAction);
    }

    /// <summary>
    /// Values accepted by SwitchPanel, each naming the panel that the character detail returns to.
    /// </summary>
    public enum Panel
    {
        QuestHelper,
        MultiJoinRecruit,
        MultiRecruitRoom,
    }

    public enum AreaSelectType
    {
        クエスト情報,
        ミッション情報,
    }

    /// <summary>
    /// OnSelectDeck only checks for ルーム検索, which opens the pass-code dialog; なし is the default
    /// argument, and any other value searches rooms without a pass code.
    /// </summary>
    public enum MultiJoinType
    {
        なし,
        ルーム検索,
        近くの募集
    }
}
