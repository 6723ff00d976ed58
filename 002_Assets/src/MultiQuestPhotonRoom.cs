/*
 * Runs one multiplayer quest room over Photon, from recruitment through battle. The host creates a
 * room named after its own Uid and attaches a serialized MultiQuestRoomParameter that the lobby
 * can see. A guest looks that host up through the lobby and joins using the same Uid string. Each
 * player keeps one serialized RoomUserDto as a player property under RoomUserDtoKey; it is written
 * before creating or joining and later updated by read-modify-write. Photon callbacks refresh the
 * recruit room list, handle the host or a guest leaving, and send failed creates or joins back to
 * the quest select scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.Components;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Serialization;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.MultiQuest;
using Burst.Shared.Dto.Quest;
using Burst.Shared.Dto.User;
using ExitGames.Client.Photon;
using PhotonWrapper;
using UniRx;
using UnityEngine;

[RequireComponent(typeof(MultiQuestPhotonLobby))]
public class MultiQuestPhotonRoom : Photon.PunBehaviour
{
    /// <summary>
    /// Player property key that holds each player's serialized RoomUserDto; every read and write of
    /// that data in this class goes through it.
    /// </summary>
    internal const string RoomUserDtoKey = "RoomUserDto";
    /// <summary>
    /// Uid of the room's host. CreateRoom sets it to the own Uid and TryJoinRoom sets it to the
    /// chosen room's HostUid; leavers' Uids are compared with it to tell a host departure from a
    /// guest one.
    /// </summary>
    public int HostUid;
    private int _myUid;
    private MultiQuestPhotonLobby _lobby;
    /// <summary>
    /// Set when the host drops during battle, so a later OnLeftRoom skips its own connection-lost
    /// notice on top of the host-left one.
    /// </summary>
    private bool IsLeftHostUser { get; set; }
    public Dictionary<DeckPosition, RoomUserDto> FixedUsers { get; set; }
    /// <summary>
    /// False when no MultiQuestPhotonManager exists, so the static error paths can still pick quest
    /// or sanctuary wording and scenes.
    /// </summary>
    private static bool IsSanctuaryQuest
    {
        get
        {
            return SingletonMonoBehaviour<MultiQuestPhotonManager>.Exists &&
                SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.IsSanctuaryQuest;
        }
    }

    public bool IsHost
    {
        get { return this.HostUid == this._myUid; }
    }

    private void Awake()
    {
        // The lobby sits on the same object (RequireComponent); the own Uid is what IsHost and the
        // RoomUserDto compare against.
        this._lobby = GetComponent<MultiQuestPhotonLobby>();
        this._myUid = SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Uid;
    }

    /// <summary>
    /// 入室中のルーム名(ホストのUid)
    /// </summary>
    public string RoomName
    {
        get { return PhotonNetwork.room.name; }
    }

    public void CreateRoom(UserDeckDto userDeck, string passCode, QuestMasterDto questMaster, string stageName, GvGSanctuaryType sanctuaryType)
    {
        // Outside a lobby nothing happens and no notice is shown, so callers get no failure
        // signal.
        if (!PhotonNetwork.insideLobby)
        {
            return;
        }

        // The leader is the deck member with the lowest DeckPositionId; its equipped character
        // goes into the room parameter as LeaderCharacter.
        var leaderCharacter = userDeck
            .UserDeckDetails
            .OrderBy(x => x.DeckPositionId)
            .FirstOrDefault();

        if (leaderCharacter == null)
        {
            NoticeManager.Instance.Error("リーダーが設定されていません", null, "閉じる");
            return;
        }

        if (questMaster == null)
        {
            NoticeManager.Instance.Error("クエストが選択されていません", null, "閉じる");
            return;
        }

        // HostUid is set before the room exists, so IsHost is already true when the creation or
        // join callbacks run.
        this.HostUid = this._myUid;

        var roomUserDto = new RoomUserDto
        {
            UserDeck = userDeck,
            Uid = this._myUid,
            Rank = SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Rank,
            ArenaRankName = SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.ArenaRankName,
            RoomId = this._myUid.ToString(),
            SceneState = "QuestSelectScene",
            UserName = SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Nickname,
        };
        // The own RoomUserDto goes onto the local player before CreateRoom, so it is present once
        // the room exists. RoomId here is the same Uid string used as the room name.
        PhotonExtensions.SetSerializedProperty(PhotonNetwork.player, RoomUserDtoKey, roomUserDto);

        // cleanupCacheOnLeave drops a leaving player's cached events. Listing
        // MultiQuestRoomParameter in customRoomPropertiesForLobby sends it with the lobby room
        // list, so location, pass code, quest and stage are readable before joining.
        var room = new RoomOptions
        {
            cleanupCacheOnLeave = true,
            customRoomProperties = new Hashtable
            {
                {
                    "MultiQuestRoomParameter",
                    DefaultSerializer.Serialize(new MultiQuestRoomParameter
                    {
                        Latitude = this._lobby.MyLocation.Latitude,
                        Longitude = this._lobby.MyLocation.Longitude,
                        HostUid = roomUserDto.Uid,
                        HostName = roomUserDto.UserName,
                        TeamId = SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.TeamId,
                        PassCode = passCode,
                        LeaderCharacter = leaderCharacter.UserEquipCharacter,
                        QuestMaster = questMaster,
                        StageName = stageName,
                        SanctuaryType = sanctuaryType
                    })
                },
            },
            customRoomPropertiesForLobby = new[] {"MultiQuestRoomParameter"},
            isOpen = true,
            isVisible = true,
            maxPlayers = BattleConst.MultiMaxPlayerCount,
        };

        // The room name is the host Uid as a string, e.g. Uid 12345 gives room "12345";
        // TryJoinRoom rebuilds the same name from MultiQuestRoomParameter.HostUid.
        PhotonNetwork.CreateRoom(roomUserDto.Uid.ToString(), room, PhotonNetwork.lobby);
    }

    public override void OnCreatedRoom()
    {
    }

    /// <summary>
    /// Returns false without joining when not in a lobby, when selectDeckId matches no deck, when
    /// that deck has no members, or when the lobby no longer lists the host's room. True only means
    /// the join request was sent; a rejection arrives later in OnPhotonJoinRoomFailed.
    /// </summary>
    public bool TryJoinRoom(MultiQuestRoomParameter room, int selectDeckId)
    {
        if (!PhotonNetwork.insideLobby)
        {
            return false;
        }

        var deck = SingletonMonoBehaviour<GlobalObject>.Instance.UserDecks.FirstOrDefault(x => x.DeckId == selectDeckId);
        if (deck == null)
        {
            NoticeManager.Instance.Error("パーティを選択していません", null, "閉じる");
            return false;
        }

        // Unlike CreateRoom, this takes the first detail without ordering; it only serves as the
        // check that a leader exists.
        var leader = deck.UserDeckDetails.FirstOrDefault();
        if (leader == null)
        {
            NoticeManager.Instance.Error("選択したパーティにリーダーが設定されていません", null, "閉じる");
            return false;
        }

        this.HostUid = room.HostUid;

        var roomUserDto = new RoomUserDto
        {
            UserDeck = deck,
            Uid = this._myUid,
            Rank = SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Rank,
            ArenaRankName = SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.ArenaRankName,
            SceneState = "QuestSelectScene",
            UserName = SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Nickname,
        };

        // The room is looked up again by host Uid in the lobby's current data. When a pass code
        // was given it is included in the message, e.g. "ルーム[1234]に入れませんでした".
        var multiQuestRoomParameter = SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Lobby.GetRoom(room.HostUid);
        if (multiQuestRoomParameter == null)
        {
            var message = !string.IsNullOrEmpty(room.PassCode) ? string.Format("ルーム[{0}]に入れませんでした", room.PassCode) : "ルームに入れませんでした";

            NoticeManager.Instance.Error(message, null, "閉じる");
            return false;
        }

        // The property is written only after every check passes, so a rejected join leaves the
        // previous player property in place.
        PhotonExtensions.SetSerializedProperty(PhotonNetwork.player, RoomUserDtoKey, roomUserDto);

        PhotonNetwork.JoinRoom(room.HostUid.ToString());
        return true;
    }

    public void LeaveRoom()
    {
        PhotonNetwork.LeaveRoom();
    }

    public void CloseRoom()
    {
        if (!this.IsHost)
        {
            return;
        }

        // Closing only stops new joins; the room stays visible and current players remain in it.
        PhotonNetwork.room.open = false;
    }

    public void ChangeScene(string scene)
    {
        // ChangeScene, OnReceivedBattleParamter and SetCanLoadBattleResult each read the own
        // RoomUserDto, change one field and write the whole object back. They need the property
        // that CreateRoom or TryJoinRoom set first.
        var myInfo = PhotonNetwork.player.GetDeserializedProperty<RoomUserDto>(RoomUserDtoKey);
        myInfo.SceneState = scene;
        PhotonNetwork.player.SetSerializedProperty(RoomUserDtoKey, myInfo);
    }

    public void OnReceivedBattleParamter()
    {
        var myInfo = PhotonNetwork.player.GetDeserializedProperty<RoomUserDto>(RoomUserDtoKey);
        myInfo.IsReceivedBattleParameter = true;
        PhotonNetwork.player.SetSerializedProperty(RoomUserDtoKey, myInfo);
    }

    public void SetCanLoadBattleResult()
    {
        var myInfo = PhotonNetwork.player.GetDeserializedProperty<RoomUserDto>(RoomUserDtoKey);
        myInfo.CanLoadBattleResult = true;
        PhotonNetwork.player.SetSerializedProperty(RoomUserDtoKey, myInfo);
    }

    public List<RoomUserDto> GetPlayerList()
    {
        // Players are ordered by Photon actor ID, which follows join order, so the room creator
        // comes first; each entry is that player's deserialized RoomUserDto.
        return PhotonNetwork.playerList
            .OrderBy(x => x.ID)
            .Select(x => x.GetDeserializedProperty<RoomUserDto>(RoomUserDtoKey))
            .ToList();
    }

    public override void OnJoinedRoom()
    {
        this.UpdatePlayerListDisplay();
    }

    private void UpdatePlayerListDisplay()
    {
        // Uses the same ordering as GetPlayerList. The list is only pushed when a
        // QuestSelectManager exists, so outside that screen nothing is shown.
        var roomUserDtoList = PhotonNetwork.playerList
            .OrderBy(x => x.ID)
            .Select(x => x.GetDeserializedProperty<RoomUserDto>(RoomUserDtoKey))
            .ToList();

        if (SingletonMonoBehaviour<QuestSelectManager>.Instance)
        {
            SingletonMonoBehaviour<QuestSelectManager>.Instance.OnShowRecruitRoomUser(roomUserDtoList);
        }
    }

    public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        // The list is refreshed before the newcomer's data is read, so it updates even when the
        // newcomer carries no RoomUserDto.
        this.UpdatePlayerListDisplay();

        var newUser = newPlayer.GetDeserializedProperty<RoomUserDto>(RoomUserDtoKey);
        if (newUser == null)
        {
            return;
        }

        var message = string.Format("[{0}]が参戦しました。RoomUserDto:{1}", newUser.UserName, newUser);

        if (PhotonNetwork.playerList.Count() >= ClientConst.MultiMinUserNum)
        {
        }
    }

    public override void OnMasterClientSwitched(PhotonPlayer newMasterClient)
    {

    }

    public override void OnPhotonCreateRoomFailed(object[] codeAndMsg)
    {
        // codeAndMsg[0] is the Photon error code. The button text and the OnErrorRedirect target
        // depend on whether a sanctuary quest is running.
        var message = string.Format("部屋の作成に失敗しました。{1}[エラーコード:{0}]", codeAndMsg[0], Environment.NewLine);
        var title = !IsSanctuaryQuest ? string.Format("クエスト{0}TOPへ", Environment.NewLine) : string.Format("聖域{0}TOPへ", Environment.NewLine);

        NoticeManager.Instance.CreateNotice("接続エラー", message, title, OnErrorRedirect, string.Empty, null);
    }

    public override void OnPhotonCustomRoomPropertiesChanged(Hashtable propertiesThatChanged)
    {
    }

    public override void OnLeftRoom()
    {
        // On the quest select screen the recruit room is torn down for both host and guest, with
        // IsHost passed through.
        if (SingletonMonoBehaviour<QuestSelectManager>.Instance)
        {
            if (this.IsHost)
            {
                SingletonMonoBehaviour<QuestSelectManager>.Instance.OnDestroyRecruitRoom(this.IsHost);
            }
            else
            {
                SingletonMonoBehaviour<QuestSelectManager>.Instance.OnDestroyRecruitRoom(this.IsHost);
            }
        }

        // In battle, leaving the room is treated as a lost connection: the battle is flagged with
        // a network error and the notice leads home, unless the host-left path already handled it.
        if (!this.IsLeftHostUser && SingletonMonoBehaviour<BattleManager>.Instance)
        {
            SingletonMonoBehaviour<BattleManager>.Instance.Battle.HasNetworkError = true;
            NoticeManager.Instance.CreateNoticeShort(
                string.Empty,
                string.Format("通信が切断されました。{0}プレイが続行できません。", Environment.NewLine),
                "確認",
                () =>
                {
                    BgmController.Play(BGM.ホームテーマ);
                    SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("HomeScene");
                });
        }
    }

    public override void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
        // The leaver's RoomUserDto comes from the departing player object, and its Uid decides
        // between the host and guest branches below.
        var leftUser = otherPlayer.GetDeserializedProperty<RoomUserDto>(RoomUserDtoKey);
        var message = string.Format("[{0}]が離脱しました。", leftUser.UserName);

        var battle = SingletonMonoBehaviour<BattleManager>.Instance;
        if (battle)
        {
            // Nothing is done for one's own departure or once this client is no longer in the
            // room.
            if (leftUser.Uid == SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Uid || !PhotonNetwork.inRoom)
            {
                return;
            }

            if (this.HostUid == leftUser.Uid)
            {
                //ホストが切断された。
                this.IsLeftHostUser = true;

                // When the battle is already lost, any open notice is dropped and
                // the home scene loads after 3 seconds instead of showing another notice.
                if (SingletonMonoBehaviour<BattleManager>.Instance.Battle.BattleStatus.Value == Burst.Shared.Dto.Battle.Const.BattleConstBase.BattleStatus.敗北)
                {
                    NoticeManager.Instance.HideIfActive();
                    battle.StartCoroutine(battle.WaitCoroutine(new WaitForSeconds(3f),
                    () => { SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("HomeScene"); }));
                }
                else
                {
                    //バトル終了後は何もしない
                    if (SingletonMonoBehaviour<BattleManager>.Instance.Quest.IsEnd)
                    {
                        // Returning here also skips the Disconnect and Destroy below.
                        return;
                    }
                    NoticeManager.Instance.CreateNoticeShort(
                        string.Empty,
                        string.Format("ホストに切断されました。{0}プレイが続行できません。", Environment.NewLine),
                        "確認",
                        () => { SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("HomeScene"); });
                }

                //切断処理
                if (PhotonNetwork.connected)
                {
                    PhotonNetwork.Disconnect();
                }

                // Destroying the object ends this room handler; IsLeftHostUser, set above, keeps a
                // following OnLeftRoom from showing a second notice.
                Destroy(gameObject);
            }
            else
            {
                //バトル終了後は何もしない
                if (SingletonMonoBehaviour<BattleManager>.Instance.Quest.IsEnd)
                {
                    return;
                }

                //継続確認中は何もしない
                if (!SingletonMonoBehaviour<BattleManager>.Instance.BattleResultCutInController.BattleResultMotion.IsConfirmingContinue)
                {
                    NoticeManager.Instance.CreateNoticeShort(
                        string.Empty,
                        string.Format("{0}が退席しました", leftUser.UserName),
                        "確認");
                }

                // Expects the host to have an entry in RoomUsers; First throws when none matches.
                var hostUser = SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.RoomUsers
                    .First(x => x.Value.Uid == this.HostUid);

                //ターンを飛ばす
                var turn = SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.RoomUsers
                    .Where(x => x.Value.Uid == leftUser.Uid)
                .ToArray();

                // Every RoomUsers entry of the leaver is rewritten to the host's Uid and name, so
                // the host plays those turns. For example, with host 100 and leaver 200, an entry
                // for 200 becomes 100 and takes the host's name.
                turn.ForEach(x =>
                {
                    x.Value.Uid = this.HostUid;
                    x.Value.UserName = hostUser.Value.UserName;
                });

                // If it was the leaver's turn and the battle is still running, each living
                // character with attacks left runs them automatically so the turn can finish.
                if (battle.Turn.PlayUserId == leftUser.Uid && !battle.Battle.IsEnd.Value)
                {
                    var characters = battle.GetAttackCharacterController(x => x.Character.IsAlive.Value && x.Attack.RestCount.Value > 0);

                    foreach (var con in characters)
                    {
                        for (var i = 0; i < con.Attack.RestCount.Value; i++)
                        {
                            con.Attack.ExecuteAuto();
                        }
                    }
                }

                // Each step still flagged as preparing gets its receive call here in place of the
                // leaver's answer, so the battle does not stay waiting on that step.
                if (battle.Heart.IsPreparingReady)
                {
                    battle.Heart.ReceiveReadySelfAbsorbeHeart();
                }

                if (battle.BurstChain.IsPreparingIncrementRollCount)
                {
                    battle.BurstChain.ReceiveIncrementRollCount();
                }

                if (battle.BurstChain.IsPreparingReady)
                {
                    battle.BurstChain.ReceiveReadyExecute();
                }

                if (battle.Battle.IsPreparingNextBattle.Value ||
                    battle.Battle.IsPreparingReadyNextBattle)
                {
                    battle.Battle.ReceiveReadySelfNextBattle();
                }

                if (battle.Turn.IsPreparingReadyChange)
                {
                    battle.Turn.ReceiveReadyChangeTurn();
                }

                if (battle.ChaseAction.IsPreparingReady)
                {
                    battle.ChaseAction.ReceiveReadySelfChaseChance();
                }

                if (battle.ChaseAction.IsPreparingReadyExit)
                {
                    battle.ChaseAction.ReceiveExitChaseAction();
                }

                if (battle.AuraGimmick.IsPreparingReady)
                {
                    battle.AuraGimmick.ReceiveReadyAuraGimmick();
                }

                if (battle.Battle.StageGimmick.IsPreparingReady)
                {
                    battle.Battle.StageGimmick.ReceiveReadyStageGimmick();
                }

                    // The order UI gets the host's Uid and name plus the leaver's and the host's
                    // order numbers; turn.First() expects the leaver to have had at least one
                    // RoomUsers entry.
                    SingletonMonoBehaviour<UIRootManager>.Instance.UiOrderController.OnLeaveUser(
                        this.HostUid,
                        hostUser.Value.UserName,
                        turn.First().Value.OrderNumber,
                        hostUser.Value.OrderNumber);
                
            }
        }
        else if (SingletonMonoBehaviour<QuestSelectManager>.Instance)
        {
            if (this.HostUid == leftUser.Uid)
            {
                // When the host leaves during recruitment, the guest's recruit room closes and
                // this handler is destroyed.
                NoticeManager.Instance.CreateNoticeShort(
                    "募集ルーム",
                    "ホストに切断されました",
                    "確認");

                SingletonMonoBehaviour<QuestSelectManager>.Instance.OnDestroyRecruitRoom(this.IsHost);

                Destroy(gameObject);
            }
            else
            {
                // When a guest leaves during recruitment, the list is rebuilt from the remaining
                // players, ordered by actor ID as in GetPlayerList.
                var roomUserDtoList = PhotonNetwork.playerList
                    .OrderBy(x => x.ID)
                    .Select(x => x.GetDeserializedProperty<RoomUserDto>(RoomUserDtoKey))
                    .ToList();

                SingletonMonoBehaviour<QuestSelectManager>.Instance.OnShowRecruitRoomUser(roomUserDtoList);
            }
        }
    }

    public override void OnPhotonJoinRoomFailed(object[] codeAndMsg)
    {
        // One message covers both a dissolved room and a full room; codeAndMsg[0] is the Photon
        // error code.
        var message = string.Format("既に解散しているか、{1}または定員に達しています。{1}[エラーコード:{0}]", codeAndMsg[0], Environment.NewLine);
        var title = !MultiQuestPhotonRoom.IsSanctuaryQuest ? string.Format("クエスト{0}TOPへ", Environment.NewLine) : string.Format("聖域{0}TOPへ", Environment.NewLine);

        NoticeManager.Instance.CreateNotice("接続エラー", message, title, OnErrorRedirect, string.Empty, null);
    }

    private static void OnErrorRedirect()
    {
        // Any running loading state is ended before the scene change. The target is the sanctuary
        // quest select scene during a sanctuary quest and the quest select scene otherwise.
        if (SingletonMonoBehaviour<GlobalNavigatorController>.Instance.IsLoading)
        {
            SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
        }

        BgmController.Play(BGM.ホームテーマ);
        var sceneName = !IsSanctuaryQuest ? "QuestSelectScene" : "SanctuaryQuestSelectScene";
        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene(sceneName);
    }

    private void OnApplicationPause(bool pause)
    {
        // Only the host toggles Photon's fallback ack thread, stopping it on pause and starting it
        // again on resume. A guest in battle instead ends loading and disconnects on pause, and
        // resume does nothing for a guest.
        if (this.IsHost)
        {
            if (pause)
            {
                PhotonHandler.StopFallbackSendAckThread();
            }
            else
            {
                PhotonHandler.StartFallbackSendAckThread();
            }
        }
        else
        {
            // ホスト切れとかを考慮せずに切断する。
            if (pause && SingletonMonoBehaviour<BattleManager>.Instance)
            {
                SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
                PhotonNetwork.Disconnect();
            }
        }
    }
}
