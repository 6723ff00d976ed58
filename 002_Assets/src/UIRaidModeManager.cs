/*
 * Drives the raid-mode screens: it moves between host, join, friend, deck and character-detail
 * panels, checks the chosen deck, and turns a successful create, join or restart response into a
 * Photon room and a PreBattleScene load. The Display value picks which panel is current, and each
 * panel controller supplies its own NextController or PreviousController, so this class only runs
 * the switch. StageId, TypeId, AreaId, DeckId, CurrentTicket, HelperDto and CurrentRaidBattleDto
 * are shared state: the selection handlers fill them, and the room-creation, member-list and
 * scene-loading steps read them later. While RaidState is RaidTop the flow also starts tutorial
 * steps and hides back actions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Components.RaidSceneName.PhotonVersion;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.Quest;
using Burst.Shared.Dto.Raid;
using Burst.Shared.Dto.User;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public partial class UIRaidModeManager : SingletonMonoBehaviour<UIRaidModeManager>
{
    /// <summary>
    /// Upper bound for the user's gacha points after a helper's FriendPoint is added; for example
    /// 99,999,990 + 20 = 100,000,010 is stored as 99,999,999.
    /// </summary>
    private const int MaxGachaPoint = 99999999;

    /// <summary>
    /// Maps each raid area to an integer count, rising 4, 6, 8, 10 from 初級 to 超級.
    /// </summary>
    public readonly Dictionary<BattleConstBase.RaidQuestAreas, int> RaidMemberCounts =
        new Dictionary<BattleConstBase.RaidQuestAreas, int>
        {
            { BattleConstBase.RaidQuestAreas.初級, 4 },
            { BattleConstBase.RaidQuestAreas.中級, 6 },
            { BattleConstBase.RaidQuestAreas.上級, 8 },
            { BattleConstBase.RaidQuestAreas.超級, 10 },
        };
    /// <summary>
    /// Identifies the current screen. Host screens use 1 to 5, join screens 11 to 13 and the battle
    /// screen 20. OnGoNextPanel and OnClickRaidStart branch on the current value.
    /// </summary>
    public enum RaidDisplay
    {
        RaidMode = 0,
        RaidHostLarge = 1,
        RaidHostMiddle = 2,
        RaidHostSmall = 3,
        RaidHostFriend = 4,
        RaidHostDeck = 5,
        RaidJoinSelect = 11,
        RaidJoinFriend = 12,
        RaidJoinDeck = 13,
        RaidBattle = 20,
    }

    public UIRaidModeSelectController RaidModePanel;
    public UIRaidHostLargeController RaidHostLargePanel;
    public UIRaidHostMiddleController RaidHostMiddlePanel;
    public UIRaidHostSmallController RaidHostSmallPanel;
    public UIRaidHostFriendController RaidHostFriendPanel;
    public UIRaidHostDeckController RaidHostDeckPanel;
    public UIRaidJoinController RaidJoinPanel;
    public UIRaidBattleController RaidBattlePanel;

    public GameObject CharacterDetailPrefab;
    /// <summary>
    /// Filled once by InstantiateCharacterDetail at Start; ShowCharacterDetail and SwitchPanel need
    /// it to be set.
    /// </summary>
    public CharacterDetailPrefabController CharacterDetail { get; private set; }

    public TutorialStateManager TutorialStateManager;

    public UserRaidBattleDto CurrentRaidBattleDto { get; set; }
    public RaidQuestMasterDto[] RaidMasterList { get; set; }
    public UserEquipQuestTicketDto[] UserTicketList { get; set; }
    public QuestHelperDto[] HelperList { get; set; }
    public UserTeamFriendDto TeamFriendList { get; set; }

    #region Photon

    /// <summary>
    /// Stage, type and area of the selected raid. Together they must match exactly one
    /// RaidMasterList entry for CreatePhotonRoom, and StageId alone picks the quest ticket in
    /// OnGoNextPanel.
    /// </summary>
    public int StageId { get; set; }
    public int TypeId { get; set; }
    public int AreaId { get; set; }
    /// <summary>
    /// Set by OnClickRaidStart only after the cost check passes, then read by CreatePhotonRoom,
    /// OnSuccessCreate and LoadBattleScene to find the deck again.
    /// </summary>
    public int DeckId { get; set; }
    public UserEquipQuestTicketDto CurrentTicket { get; set; }
    public QuestHelperDto HelperDto { get; set; }

    /// <summary>
    /// Holder object for the lobby, room and events components. ConnectPhotonLobby replaces it with
    /// a new object on each call.
    /// </summary>
    public GameObject PhotonLobby { get; set; }
    public RaidBattlePhotonManager RaidBattlePhotonManager { get; set; }

    #endregion

    public RaidTutorialState RaidState { get; set; }

    public RaidDisplay Display { get; set; }

    #region Texts
    /// <summary>
    /// Maps an area id to its display label, for example the 上級 value gives "HARD"; any id outside
    /// the four areas gives an empty string. LoadBattleScene stores the result as the last selected
    /// area name.
    /// </summary>
    public string GetDifficultText(int areaId)
    {
        var result = string.Empty;
        switch (areaId)
        {
            case (int) BattleConstBase.RaidQuestAreas.初級:
                result = "EASY";
                break;
            case (int) BattleConstBase.RaidQuestAreas.中級:
                result = "NORMAL";
                break;
            case (int) BattleConstBase.RaidQuestAreas.上級:
                result = "HARD";
                break;
            case (int) BattleConstBase.RaidQuestAreas.超級:
                result = "VERY HARD";
                break;
        }

        return result;
    }
    #endregion

    #region Start

    private void Start()
    {
        // CheckRaidBattle runs before the detail panel is created, so the detail panel does not
        // exist yet while it runs.
        this.CheckRaidBattle();
        this.InstantiateCharacterDetail();
    }

    /// <summary>
    /// Creates the shared character-detail panel as a sibling of this object. worldPositionStays
    /// false keeps the prefab's local layout, and SetAsLastSibling draws it above the other panels.
    /// It stays inactive until ShowCharacterDetail switches to it.
    /// </summary>
    private void InstantiateCharacterDetail()
    {
        var charDetail = Instantiate(this.CharacterDetailPrefab, Vector3.zero, Quaternion.identity);
        charDetail.transform.SetParent(this.transform.parent, false);
        charDetail.transform.SetAsLastSibling();
        this.CharacterDetail = charDetail.GetComponent<CharacterDetailPrefabController>();
        charDetail.SetActive(false);
    }

    #endregion

    #region ボタンクリックイベント
    public void GoToRaidModeSelect()
    {        
        // The panel is activated and the titles are set before ShowScene runs, so the scene
        // appears with the right header.
        RaidModePanel.gameObject.SetActive(true);
        SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.PageTitle = RaidModePanel.Title;
        SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.PageSubTitle = RaidModePanel.SubTitle;

        this.StartCoroutineContinue(new[]
            {
                SingletonMonoBehaviour<GlobalNavigatorController>.Instance.ShowScene(),
                this.ConvertToCoroutine(() =>
                {
                    // Runs only after ShowScene finishes, so the tutorial step starts on a visible
                    // screen.
                    if (this.RaidState == RaidTutorialState.RaidTop)
                        SingletonMonoBehaviour<TutorialStateManager>.Instance.StartTutorial(ClientTutorialState.レイドモード選択);
                })
            });
    }

    /// <summary>
    /// Reuses a master list that was already loaded. Only when RaidMasterList is null does it call
    /// GetRaidQuestList; OnSuccessRaidQuest stores a fetched list and then advances the same way.
    /// </summary>
    public void OnClickHostLargeMode()
    {
        //get quest master
        if (this.RaidMasterList == null)
        {
            GetRaidQuestList();
        }
        else
        {
            OnGoNextPanel();
        }
    }

    public void OnClickFriendSelect(UserRaidBattleDto param)
    {
        // Copies the chosen battle's stage, type and area so that later lookups keyed on these ids
        // see the selected raid.
        CurrentRaidBattleDto = param;
        StageId = param.RaidMasterDto.StageId;
        TypeId = param.RaidMasterDto.TypeId;
        AreaId = param.RaidMasterDto.AreaId;
        OnGoNextPanel();
    }
    /// <summary>
    /// Starts a raid with the given deck. An unknown deckId does nothing. A deck whose total
    /// character cost is above MaxDeckCost only shows a notice; for example costs 10 + 12 + 15 = 37
    /// against a limit of 35 is rejected.
    /// </summary>
    public void OnClickRaidStart(int deckId)
    {
        var userDeck = GlobalObject.Instance.UserDecks.FirstOrDefault(x => x.DeckId == deckId);

        if (userDeck == null)
        {
            return;
        }

        var deckCost = userDeck.UserDeckDetails.Sum(x => x.UserEquipCharacter.CharacterMasterDto.Cost);

        if (GlobalObject.Instance.UserInfo.MaxDeckCost < deckCost)
        {
            NoticeManager.Instance.CreateNoticeShort(
                "コストオーバー",
                "パーティのコスト上限を超えています。",
                "OK",
                null,
                string.Empty,
                null);
            return;
        }

        // DeckId is stored before the Display check, so a Display other than the two deck screens
        // keeps the new DeckId but makes no call.
        DeckId = deckId;
        switch (Display)
        {
            case RaidDisplay.RaidHostDeck:
                //hostdeck load api
                LoadCreateRaidBattle(GlobalObject.Instance.UserInfo.Uid, 0L);
                break;
            case RaidDisplay.RaidJoinDeck:
                //joindeck load api
                LoadCreateRaidBattle(CurrentRaidBattleDto.HostUid, CurrentRaidBattleDto.RaidId);
                break;
        }
    }
    #endregion

    #region 次のパネルに進む
    /// <summary>
    /// Moves from the panel named by Display to that panel's NextController. The next panel's
    /// title, subtitle and back action come from that controller. RaidHostDeck, RaidJoinDeck,
    /// RaidBattle and any unknown value load HomeScene instead.
    /// </summary>
    public void OnGoNextPanel()
    {
        UIAbstractRaidModeController panelController = null;
        switch (Display)
        {
            case RaidDisplay.RaidMode:
                panelController = RaidModePanel;
                break;
            case RaidDisplay.RaidHostLarge:
                // CurrentTicket is looked up from the master entry for StageId. First throws if no
                // master entry matches or the user holds no ticket with that id, so the lists must
                // be loaded and consistent before this branch runs.
                var itemId = RaidMasterList.First(x => x.StageId == StageId).QuestTicketId;
                CurrentTicket = UserTicketList.First(x => x.QuestTicketMaster.Id == itemId);
                panelController = RaidHostLargePanel;
                break;
            case RaidDisplay.RaidHostMiddle:
                panelController = RaidHostMiddlePanel;
                break;
            case RaidDisplay.RaidHostSmall:
                panelController = RaidHostSmallPanel;
                break;
            case RaidDisplay.RaidJoinSelect:
                panelController = RaidJoinPanel;
                break;
            // Both friend screens switch away from the same friend-selection panel.
            case RaidDisplay.RaidHostFriend:     
            case RaidDisplay.RaidJoinFriend:
                panelController = RaidHostFriendPanel;
                break;
            default:
                //goto home scene
                SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("HomeScene");
                break;
        }

        if (panelController != null)
        {
            // While RaidState is RaidTop the next panel gets no back action. The completion
            // callback then starts the raid tutorial step.
            StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(
                new[] { panelController.gameObject },
                new[] { panelController.NextController.gameObject },
                panelController.NextController.Title,
                panelController.NextController.SubTitle,
                this.RaidState == RaidTutorialState.RaidTop ?
                null : panelController.NextController.BackButtonAction,
                null, null,
                () =>
                {
                    if (this.RaidState == RaidTutorialState.RaidTop)
                    {
                        SingletonMonoBehaviour<TutorialStateManager>.Instance.StartTutorial(ClientTutorialState.レイドチュートリアル);
                    }
                }));
        }
    }
    #endregion

    #region 前のパネルに戻る
    /// <summary>
    /// Reverses a forward switch using the caller's PreviousController. Unlike OnGoNextPanel it
    /// always passes the previous panel's back action and starts no tutorial step.
    /// </summary>
    public void OnGoBack(UIAbstractRaidModeController selfController)
    {
        StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(
            new[] { selfController.gameObject },
            new[] { selfController.PreviousController.gameObject },
            selfController.PreviousController.Title,
            selfController.PreviousController.SubTitle,
            selfController.PreviousController.BackButtonAction,
            null, null, null));
    }
    #endregion

    #region キャラクター詳細を開く
    /// <summary>
    /// Opens the character-detail panel over the given panel. The global footer is hidden as the
    /// switch begins. Only after the switch does Set fill the panel, and its callback later leaves
    /// through SwitchPanel(nextPanel).
    /// </summary>
    public void ShowCharacterDetail(GameObject panel, UserEquipCharacterDto userEquipCharacter, RaidDisplay nextPanel)
    {
        StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(
            new[] { panel },
            new[] { CharacterDetail.gameObject },
            "キャラクター詳細",
            string.Empty,
            null,
            () =>
            {
                SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.ShowGlobalFooter = false;
            },
            () =>
            {
                CharacterDetail.Set(userEquipCharacter, () =>
                {
                    SwitchPanel(nextPanel);
                },false);
            },
            null));
    }
    #endregion

    /// <summary>
    /// Leaves the character-detail panel for the friend or battle panel and shows the footer again.
    /// Any other RaidDisplay value does nothing, so the detail panel stays open.
    /// </summary>
    public void SwitchPanel(RaidDisplay nextPanel)
    {
        switch (nextPanel)
        {
            case RaidDisplay.RaidHostFriend:
                StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(
                    new[] { CharacterDetail.gameObject },
                    new[] { RaidHostFriendPanel.gameObject },
                    RaidHostFriendPanel.Title,
                    RaidHostFriendPanel.SubTitle,
                    RaidHostFriendPanel.BackButtonAction,
                    () =>
                    {
                        SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.ShowGlobalFooter = true;
                    },
                    null, null));
                break;
            case RaidDisplay.RaidBattle:
                StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(
                    new[] { CharacterDetail.gameObject },
                    new[] { RaidBattlePanel.gameObject },
                    RaidBattlePanel.Title,
                    RaidBattlePanel.SubTitle,
                    RaidBattlePanel.BackButtonAction,
                    () => { SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.ShowGlobalFooter = true; },
                    null, null));
                break;
        }
    }

    /// <summary>
    /// Keeps an existing RaidBattlePhotonManager but always builds a fresh PhotonLobby object with
    /// a new lobby component. It then waits 0.5 seconds, polls each frame until
    /// PhotonNetwork.connected, and adds the room and events components to the lobby object if Room
    /// is missing. It finishes only once PhotonNetwork.insideLobby is true.
    /// </summary>
    private IEnumerator ConnectPhotonLobby()
    {
        //すでに作成されていればそちらを使う
        if (!RaidBattlePhotonManager)
        {
            var photonManager = new GameObject("RaidBattlePhotonManager");
            RaidBattlePhotonManager = photonManager.AddComponent<RaidBattlePhotonManager>();
        }
        if (PhotonLobby)
        {
            Destroy(PhotonLobby);
            PhotonLobby = new GameObject { name = "PhotonLobby" };
            RaidBattlePhotonManager.Lobby = PhotonLobby.gameObject.AddComponent<RaidBattlePhotonLobby>();
        }
        else
        {
            PhotonLobby = new GameObject { name = "PhotonLobby" };
            RaidBattlePhotonManager.Lobby = PhotonLobby.gameObject.AddComponent<RaidBattlePhotonLobby>();
        }

        yield return new WaitForSeconds(0.5f);
        while (!PhotonNetwork.connected)
        {
            yield return null;
        }

        // Unity's implicit bool treats a destroyed component as missing, so a Room that sat on an
        // earlier, destroyed lobby object is added again here.
        if (!RaidBattlePhotonManager.Room)
        {
            RaidBattlePhotonManager.Room = PhotonLobby.gameObject.AddComponent<RaidBattlePhotonRoom>();
            RaidBattlePhotonManager.Events = PhotonLobby.gameObject.AddComponent<RaidBattlePhotonEvents>();
        }
        yield return new WaitForEndOfFrame();

        while (!PhotonNetwork.insideLobby)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Needs DeckId and the stage, type and area ids to match existing entries, because both First
    /// calls throw otherwise. It hands creation to the room component and polls every frame until
    /// PhotonNetwork.inRoom is true.
    /// </summary>
    private IEnumerator CreatePhotonRoom(BattleConstBase.RaidRoomSharedType roomSharedType, long raidId)
    {
        var userDeck = GlobalObject.Instance.UserDecks.First(x => x.DeckId == DeckId);
        var master = RaidMasterList.First(x => x.StageId == StageId && x.TypeId == TypeId && x.AreaId == AreaId);

        RaidBattlePhotonManager.Room.CreateRoom(raidId, userDeck, roomSharedType, master);
        while (!PhotonNetwork.inRoom)
        {
            yield return null;
        }
        yield return new WaitForEndOfFrame();
    }

    private void OnSuccessRaidQuest(RaidQuestDto data)
    {
        RaidMasterList = data.RaidQuestMasterDtos;
        OnGoNextPanel();
    }

    /// <summary>
    /// Appends the returned characters to the global list, places the result in a new
    /// RaidResultDataHolder object, clears UseRaidBattleDeck and loads PreBattleScene with a 0.2
    /// argument.
    /// </summary>
    private static void OnSuccessRaid(RaidBattleResultDto apiResult)
    {
        GlobalObject.Instance.UserEquipCharacters = GlobalObject.Instance.UserEquipCharacters
            .Concat(apiResult.UserEquipCharacters)
            .ToArray();

        var resultHolderObject = new GameObject { name = "RaidResultDataHolder" };
        var resultHolder = resultHolderObject.AddComponent<RaidResultDataHolder>();
        resultHolder.SetData(apiResult);

        GlobalObject.Instance.UseRaidBattleDeck = null;
        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("PreBattleScene", 0.2f);
    }

    /// <summary>
    /// Handles a create or join response. A host builds a one-member battle from its own profile. A
    /// joiner stops on IsTimeUp; otherwise it adds itself to the existing member list. Both
    /// branches add the helper's FriendPoint to gacha points and then run the Photon room step and
    /// LoadBattleScene. HelperDto must be set on both paths.
    /// </summary>
    private void OnSuccessCreate(BattleApiModel response, bool isHost)
    {
        if (isHost)
        {
            var userInfo = GlobalObject.Instance.UserInfo;
            var userDeck = GlobalObject.Instance.UserDecks.First(x => x.DeckId == DeckId);

            var members = new List<UserRaidBattleMemberDto>
            {
                new UserRaidBattleMemberDto
                {
                    RaidId = response.BattleId,
                    JoinUid = userInfo.Uid,
                    NickName = userInfo.Nickname,
                    Rank = userInfo.Rank,
                    TotalAttackPoint = 0,
                    LeaderCharacterDto = userDeck.UserDeckDetails.OrderBy(x => x.DeckPositionId).First().UserEquipCharacter
                }
            };
            CurrentRaidBattleDto = new UserRaidBattleDto
            {
                RaidId = response.BattleId,
                HostUid = userInfo.Uid,
                BattleMemberDtos = members.ToArray()
            };

            // The sharing type comes from the small host panel's current selection at the time the
            // response arrives.
            var roomSharedType = RaidHostSmallPanel.RoomSharedType;
            var gachaPoint = GlobalObject.Instance.UserInfo.GachaPoint + HelperDto.FriendPoint;
            GlobalObject.Instance.UserInfo.GachaPoint = gachaPoint <= MaxGachaPoint ? gachaPoint : MaxGachaPoint;

            this.StartCoroutineContinue(new[]
            {
                CreatePhotonRoom(roomSharedType, response.BattleId),
                LoadBattleScene(response)
            });
        }
        else
        {
            if (response.IsTimeUp)
            {
                // Loading is ended before the notice appears. Pressing OK goes back from the deck
                // panel to the mode-select panel with no back action.
                SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
                NoticeManager.Instance.CreateNoticeShort(
                    "乱入失敗",
                    "時間内に乱入することが出来ませんでした。",
                    "OK",
                    () =>
                    {
                        StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(
                            new[] { RaidHostDeckPanel.gameObject },
                            new[] { RaidModePanel.gameObject },
                            RaidModePanel.Title,
                            RaidModePanel.SubTitle,
                            null, null, null, null));
                    },
                    string.Empty,
                    null);
                return;
            }

            var userInfo = GlobalObject.Instance.UserInfo;
            // The join adds the user only when no member already has this uid, so joining again
            // does not create a second entry for the same user.
            if (CurrentRaidBattleDto.BattleMemberDtos.All(x => x.JoinUid != userInfo.Uid))
            {
                var userDeck = GlobalObject.Instance.UserDecks.First(x => x.DeckId == DeckId);
                var members = CurrentRaidBattleDto.BattleMemberDtos.ToList();
                members.Add(new UserRaidBattleMemberDto
                {
                    RaidId = CurrentRaidBattleDto.RaidId,
                    JoinUid = userInfo.Uid,
                    NickName = userInfo.Nickname,
                    Rank = userInfo.Rank,
                    TotalAttackPoint = 0,
                    LeaderCharacterDto = userDeck.UserDeckDetails.OrderBy(x => x.DeckPositionId).First().UserEquipCharacter
                });
                CurrentRaidBattleDto.BattleMemberDtos = members.ToArray();
            }

            var gachaPoint = GlobalObject.Instance.UserInfo.GachaPoint + HelperDto.FriendPoint;
            GlobalObject.Instance.UserInfo.GachaPoint = gachaPoint <= MaxGachaPoint ? gachaPoint : MaxGachaPoint;

            this.StartCoroutineContinue(new[]
            {
                RaidBattlePhotonManager.Room.JoinRoom(CurrentRaidBattleDto, DeckId),
                LoadBattleScene(response)
            });
        }
    }

    /// <summary>
    /// Rejoins the room for an existing battle and then runs the same scene preparation as a fresh
    /// create or join.
    /// </summary>
    private void OnSuccessRestart(BattleApiModel response, UserRaidBattleDto battleDto)
    {
        this.StartCoroutineContinue(new[]
        {
            RaidBattlePhotonManager.Room.ReJoinRoom(battleDto),
            LoadBattleScene(response)
        });
    }

    /// <summary>
    /// Prepares and starts the battle scene. It stores the response settings and quest names,
    /// initializes asset bundles, waits until the client is in a Photon room, keeps the Photon
    /// objects across the scene load, creates the battle and ranking data holders, unloads cached
    /// icon bundles and finally loads PreBattleScene.
    /// </summary>
    private IEnumerator LoadBattleScene(BattleApiModel response)
    {
        if (RaidState == RaidTutorialState.RaidTop)
        {
            SingletonMonoBehaviour<TutorialStateManager>.Instance.SwitchCanvasGroupInteractable(true);
        }

        GlobalObject.Instance.SettingsItem = response.FlexibleAppSettingsItem;
        GlobalObject.Instance.LastSelectedStageName = response.QuestMaster.QuestName;
        GlobalObject.Instance.LastSelectedAreaName = GetDifficultText(response.QuestMaster.AreaId);

        var initFailed = false;
        // Initialize is retried up to three times, two seconds apart. If it still fails,
        // initFailed stops this run, and ApiUtil.OnFail is given a callback that starts
        // LoadBattleScene again from the top.
        yield return AssetBundleManager.Initialize()
            .OnErrorRetry((Exception ex) => { }, 3, TimeSpan.FromSeconds(2))
            .StartAsCoroutine(
                _ => { },
                ex =>
                {
                    initFailed = true;
                    ApiUtil.OnFail(ex, () => StartCoroutine(LoadBattleScene(response)), true);
                });
        if (initFailed)
        {
            yield break;
        }

        // Creation and joining are asynchronous, so the scene load waits here until the client is
        // actually in the room.
        while (!PhotonNetwork.inRoom)
        {
            yield return null;
        }
        yield return new WaitForEndOfFrame();

        // Pausing the Photon message queue stops incoming network messages from being dispatched
        // during the scene change; they are held until the flag is set back to true.
        PhotonNetwork.isMessageQueueRunning = false;
        // DontDestroyOnLoad acts on each component's GameObject. Lobby, Room and Events share the
        // PhotonLobby object when ConnectPhotonLobby created them.
        DontDestroyOnLoad(RaidBattlePhotonManager);
        DontDestroyOnLoad(RaidBattlePhotonManager.Lobby);
        DontDestroyOnLoad(RaidBattlePhotonManager.Room);
        DontDestroyOnLoad(RaidBattlePhotonManager.Events);

        var userId = GlobalObject.Instance.UserInfo.Uid;
        var battleData = new GameObject("BattleData");
        var battleDataHolder = battleData.AddComponent<BattleDataHolder>();
        battleDataHolder.SetData(userId, response);

        var rankingData = new GameObject("RaidRankingData");
        var rankingDataHolder = rankingData.AddComponent<RaidRankingDataHolder>();
        // The ranking holder gets the raid end time from the response and one entry per current
        // battle member.
        rankingDataHolder.TimeLimit = response.RaidEndDateTime;

        var userDeck = GlobalObject.Instance.UserDecks.First(x => x.DeckId == DeckId);
        // Each ranking entry takes its leader id from that member's own LeaderCharacterDto.
        rankingDataHolder.RankingMemberDtos = CurrentRaidBattleDto.BattleMemberDtos
            .Select(x => new RaidAttackPointRankingDto
            {
                JoinUid = x.JoinUid,
                NickName = x.NickName,
                Rank = x.Rank,
                TotalAttackPoint = x.TotalAttackPoint,
                LeaderCharacter = new UserEquipCharacterDto
                {
                    CharacterMasterDto = new CharacterMasterDto
                    {
                        Id = x.LeaderCharacterDto.CharacterId
                    }
                }
            })
            .ToArray();

        // Every loaded character icon bundle is unloaded before the list is cleared, so the list
        // is not changed while ForEach walks it. Each item bundle is unloaded together with its
        // prefab cache, so no cache entry is left pointing at an unloaded bundle.
        CharacterAssetBundle.LoadedCharacterIcons.ForEach(x => AssetBundleManager.UnloadAssetBundle(x, true, true));
        CharacterAssetBundle.LoadedCharacterIcons.Clear();
        CharacterIconController.Cached.Clear();
        AssetBundleManager.UnloadAssetBundle("common/item/evolution", true, true);
        EvolutionItemPrefabController.Cached.Clear();
        AssetBundleManager.UnloadAssetBundle("common/item/plus", true, true);
        PlusItemIconPrefabController.Cached.Clear();
        AssetBundleManager.UnloadAssetBundle("common/item/questticket", true, true);
        QuestTicketPrefabController.Cached.Clear();

        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("PreBattleScene");
    }

    /// <summary>
    /// Asks the server to retire the current raid, with a loading overlay and a 10-second timeout.
    /// Success loads HomeScene. Failure goes through ApiUtil.OnFail with a fallback that reloads
    /// RaidModeScene. In Rx an error ends the stream without OnCompleted, so EndLoading is called
    /// only on the success path.
    /// </summary>
    public void ExecuteRaidRetire()
    {
        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.StartLoading(false);

        const string RAID_RETIRE_EXECUTE_RESULT_URL = "api/RaidBattleApi/RaidRetireExecuteResult";
        // CurrentRaidBattleDto must be set here, because its RaidId identifies the raid to retire.
        var param = new RetireRaidBattleParameter { RaidId = CurrentRaidBattleDto.RaidId };
        ObservableAPI.PostApiAsync(RAID_RETIRE_EXECUTE_RESULT_URL, param)
            .Timeout(TimeSpan.FromSeconds(10))
            .Subscribe(_ => OnSuccessRetire(),
                ex => ApiUtil.OnFail(ex, OnFailApiLoadRaidTop), () => SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading());
    }

    private static void OnSuccessRetire()
    {
        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("HomeScene");
    }

    private static void OnFailApiLoadRaidTop()
    {
        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("RaidModeScene");
    }
}
