/*
 * Runs the multi-quest waiting room for both the host and joining players. Awake wires the buttons
 * and maps each slot controller to a DeckPosition. Init must run before SetData: it stores the
 * quest master, builds the title and chooses the host or guest button panel. SetData then fills
 * every slot from the room users. OnEnable starts a repeating voice prompt and registers a leave
 * action with the scene history; OnDisable disposes that voice. For the host, the enter button is
 * only usable once enough users are in the room.
 */
using System;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.MultiQuest;
using Burst.Shared.Dto.Quest;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections.Generic;
using UniRx;

public class MultiRecruitRoomController : AbstractQuestSelectController
{
    public GameObject MemberPanel;

    public GameObject HostButtonPanel;

    public GameObject NonHostButtonPanel;

    public CanvasGroup EnterButtonCanvasGroup;
    
    public Button CancelButton;
    
    public Button EnterButton;

    public Button JoinCancelButton;
    
    public MultiRecruitRoomPrefabController[] MultiRecruitRoomPrefabControllers;

    /// <summary>
    /// Set by Init; the title is null until Init has run.
    /// </summary>
    protected string _title { get; set; }

    public override string Title
    {
        get { return _title; }
    }

    private QuestMasterDto _questMaster;

    public override string SubTitle
    {
        get { return string.Empty; }
    }

    public override AbstractQuestSelectController PreviousController
    {
        get
        {
            var questMode = SingletonMonoBehaviour<QuestSelectManager>.Instance.SelectedQuestMode;
            // The host (recruit mode) goes back to the recruit type selection, and everyone else
            // goes back to deck selection.
            if (questMode == QuestMode.マルチ募集)
            {
                return SingletonMonoBehaviour<QuestSelectManager>.Instance.MultiRecruitTypeSelect;
            }

            return SingletonMonoBehaviour<QuestSelectManager>.Instance.QuestSelectDeckSelect;
        }
    }

    public override UnityAction BackButtonAction
    {
        get { return null; }
    }

    /// <summary>
    /// Keys run from DeckPosition value 1 upward, one per slot controller assigned in Awake.
    /// </summary>
    readonly Dictionary<DeckPosition, MultiRecruitRoomPrefabController> _prefabControllerList = new Dictionary<DeckPosition, MultiRecruitRoomPrefabController>();
    
    IDisposable _voice;
    
    protected void OnEnable()
    {
        if (SingletonMonoBehaviour<QuestSelectManager>.Instance.SelectedQuestMode == QuestMode.マルチ募集)
        {
            // The prompt is delayed 7 seconds and limited to its first emission, and RepeatSafe
            // subscribes again after each completion. So the prompt repeats until OnDisable
            // disposes _voice.
            _voice = gameObject.PlayVoiceAsync(
                new[] {Voice.参加メンバーの募集をしています, Voice.メンバーが揃ったらスタートボタンをタップしましょう}, 3f)
                .Delay(TimeSpan.FromSeconds(7))
                .First()
                .RepeatSafe()
                .Subscribe(_ =>
                    {
                    },
                    ex =>
                    {
                    },
                    () =>
                    {
                    });
        }
        else
        {
            _voice = gameObject.PlayVoiceAsync(
                Voice.リーダーがクエストスタートするのを待っています, 3f)
                .Delay(TimeSpan.FromSeconds(7))
                .First()
                .RepeatSafe()
                .Subscribe(_ =>
                    {
                    },
                    ex =>
                    {
                    },
                    () =>
                    {
                    });
        }

        // Registers leaving the room as the scene history action.
        GlobalSceneHistory.AddAction(() =>
        {
            SingletonMonoBehaviour<QuestSelectManager>.Instance.OnLeaveRecruitRoom();
        });

        base.OnEnable();
    }

    protected void OnDisable()
    {
        if (_voice!=null)
        {
            _voice.Dispose();
        }

        base.OnDisable();
    }

    void Awake()
    {

        var questSelectManager = SingletonMonoBehaviour<QuestSelectManager>.Instance;
        CancelButton.OnClickResistOverlapAction(() =>
        {
            // The host's cancel closes the Photon room before leaving; the guest's
            // JoinCancelButton only leaves.
            questSelectManager.MultiQuestPhotonManager.Room.CloseRoom();
            questSelectManager.OnLeaveRecruitRoom();
        });

        JoinCancelButton.OnClickResistOverlapAction(questSelectManager.OnLeaveRecruitRoom);

        // The battle coroutine runs on the manager, so it keeps running even if this screen is
        // disabled.
        EnterButton.OnClickResistOverlapAction(() => { questSelectManager.StartCoroutine(questSelectManager.OnClickGoToBattle()); });

        for (int i = 0; i < MultiRecruitRoomPrefabControllers.Length; i++)
        {
            // The cast binds before the addition, giving value i + 1: index 0 maps to DeckPosition
            // 1, index 1 to DeckPosition 2.
            _prefabControllerList.Add((DeckPosition)i + 1, MultiRecruitRoomPrefabControllers[i]);
        }
    }

    public void Init(QuestMasterDto questMaster, string passCode)
    {
        _questMaster = questMaster;

        var title = _questMaster != null ? _questMaster.Name : string.Empty;
        // A null pass code gives the quest name alone. Otherwise the code goes in full-width
        // parentheses, for example "Forest" and "1234" become "Forest（1234）", and an empty code
        // gives "Forest（）".
        _title = passCode != null ? string.Format("{0}（{1}）", title, passCode) : title;

        var isHost = SingletonMonoBehaviour<QuestSelectManager>.Instance.SelectedQuestMode == QuestMode.マルチ募集;
        HostButtonPanel.SetActive(isHost);
        NonHostButtonPanel.SetActive(!isHost);

        if (isHost)
        {
            // The host starts with the enter button disabled and dimmed until SetData counts
            // enough users.
            OnDisableEnterButton();
        }
    }

    public void SetData(List<RoomUserDto> roomUsers)
    {
        // Keeps one entry per Uid; the position in this array decides which slot each user takes.
        var orderedRoomUsers = roomUsers.Distinct(x => x.Uid).ToArray();
        var userEquipCharacterDtos =
            SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.CreateMember(roomUsers, orderedRoomUsers);

        // There is one slot per DeckPosition value, so this relies on each value having a
        // controller in _prefabControllerList.
        var maxDeck = Enum.GetValues(typeof(DeckPosition));
        for (var i = 0; i < maxDeck.Length; i++)
        {
            if (i < orderedRoomUsers.Length)
            {
                // The distinct user at index i supplies the row for this slot; OrderNumber on the
                // source row is overwritten.
                var deckPosition = i + 1;
                var deckCharacter = userEquipCharacterDtos[i];
                orderedRoomUsers[i].OrderNumber = i + 1;
                // The new row takes this slot's position and character, so the display does not
                // depend on the source row's own DeckPosition.
                var roomUser = new RoomUserDto
                {
                    RoomId = orderedRoomUsers[i].RoomId,
                    ConnectionId = orderedRoomUsers[i].ConnectionId,
                    DeckPosition = deckPosition,
                    Uid = orderedRoomUsers[i].Uid,
                    OrderNumber = i + 1,
                    UserDeck = orderedRoomUsers[i].UserDeck,
                    UserName = orderedRoomUsers[i].UserName,
                    UserCharacterDto = deckCharacter,
                    ArenaRankName = orderedRoomUsers[i].ArenaRankName
                };

                // Slots held by distinct users are drawn with the foreground off.
                SetElementData((DeckPosition)deckPosition, roomUser, deckCharacter, false);
            }
            else
            {
                // 空いているデッキはフォアグラウンドのまま保持
                var deckPosition = (DeckPosition)i + 1;
                // For example, with 4 slots, 2 distinct users and 3 characters, slots 1 and 2 show
                // users and slot 3 shows the third character with its owner's data and the
                // foreground on. Slot 4 falls through to the recruiting placeholder.
                if (userEquipCharacterDtos.Count <= i)
                {
                    SetElementData(deckPosition, null, null, true);
                }
                else
                {
                    var deckCharacter = userEquipCharacterDtos[i];
                    // First throws if no room user has the character's Uid.
                    var roomUser = roomUsers.First(x => x.Uid == deckCharacter.Uid);
                    var newRoomUser = new RoomUserDto
                    {
                        ConnectionId = roomUser.ConnectionId,
                        RoomId = roomUser.RoomId,
                        OrderNumber = roomUser.OrderNumber,
                        Uid = roomUser.Uid,
                        DeckPosition = (int)deckPosition,
                        UserName = roomUser.UserName,
                        UserDeck = roomUser.UserDeck,
                        UserCharacterDto = deckCharacter,
                        ArenaRankName = roomUser.ArenaRankName
                    };

                    SetElementData(deckPosition, newRoomUser, deckCharacter, true);
                }
            }
        }

        var questMode = SingletonMonoBehaviour<QuestSelectManager>.Instance.SelectedQuestMode;
        // Guests return here; only the host's enter button depends on the member count.
        if (questMode != QuestMode.マルチ募集)
        {
            return;
        }
        
        // Counts the full roomUsers list. Reaching ClientConst.MultiMinUserNum enables entry, and
        // falling below it disables it again.
        if (roomUsers.Count() >= ClientConst.MultiMinUserNum)
        {
            OnEnableEnterButton();
        }
        else
        {
            OnDisableEnterButton();
        }
    }

    private void SetElementData(DeckPosition deckPosition, RoomUserDto roomUser, UserEquipCharacterDto displayCharacterDto, bool isForeGround)
    {
        // The indexer throws if the deck position has no controller.
        var controller = _prefabControllerList[deckPosition];
        
        if (roomUser == null)
        {
            controller.OnRecruiting();
            return;
        }

        // Reads _questMaster.QuestBonusRateMaster, so Init must have set a quest master first.
        controller.OnJoin(roomUser, _questMaster.QuestBonusRateMaster, displayCharacterDto, isForeGround, () => {
            SingletonMonoBehaviour<QuestSelectManager>.Instance.ShowCharacterDetail(gameObject,
                displayCharacterDto,
                QuestSelectManager.Panel.MultiRecruitRoom);
        });
    }

    private void OnEnableEnterButton()
    {
        // Enabling the Button component restores clicks, and alpha 1 undoes the 0.3 dimming set
        // when it was disabled.
        EnterButton.enabled = true;
        EnterButtonCanvasGroup.alpha = 1f;
    }

    private void OnDisableEnterButton()
    {
        EnterButton.enabled = false;
        EnterButtonCanvasGroup.alpha = 0.3f;
    }
}
