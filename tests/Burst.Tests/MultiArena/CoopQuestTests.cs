using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Scripts.Components.MultiQuestSceneName.PhotonVersion;
using Assets.Scripts.Core;
using Burst.Shared.Dto.Battle;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.MultiQuest;
using Burst.Shared.Dto.Quest;
using Burst.Shared.Dto.User;
using Burst.Tests.QuestFriend;
using Burst.Tests.Start;
using Burst.Tests.TeamTrade;
using ExitGames.Client.Photon;
using Newtonsoft.Json;
using Photon.StandIn;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static Burst.Shared.Common.AppCode;

namespace Burst.Tests.MultiArena
{
    /// <summary>
    /// A co-op quest on the quest select screen over the Photon stand-in: the host recruits nearby
    /// and starts once a guest has joined; a guest finds a room nearby, joins it and follows the
    /// host's start. The quest screen answers from the quest part's data, the co-op battle from
    /// this part's.
    /// </summary>
    public class CoopQuestTests : QuestFriendHost
    {
        private static readonly string Data = Path.Combine(Path.GetDirectoryName(StartHost.DataRoot), "..", "MultiArena", "data");
        private readonly List<byte> _events = new List<byte>();

        public CoopQuestTests()
        {
            PhotonCloud.Reset();
            BeginOnQuestFriendData(decks: new[] { Deck(Uid, 1, 11) });
            Player.LocationEnabled = true;
            PhotonNetwork.OnEventCall += Heard;
        }

        public override void Dispose()
        {
            PhotonNetwork.OnEventCall -= Heard;
            PhotonCloud.Reset();
            base.Dispose();
        }

        private void Heard(byte code, object content, int sender)
        {
            _events.Add(code);
        }

        internal static UserDeckDto Deck(int uid, int deckId, int characterId)
        {
            var character = new UserEquipCharacterDto { Id = uid * 10 + characterId, Uid = uid, CharacterId = characterId, CharacterMasterDto = new CharacterMasterDto { Id = characterId, Name = "剣士" + uid, Rarity = 3, Cost = 5 } };
            return new UserDeckDto
            {
                Uid = uid, DeckId = deckId, Name = "部隊" + deckId,
                UserDeckDetails = new[] { new UserDeckDetailDto { DeckId = deckId, DeckPositionId = DeckPosition.Position1, EquipCharacterId = character.Id, UserEquipCharacter = character } }
            };
        }

        /// <summary>A member's properties as its client sets them (its scene, its battle parameter received).</summary>
        internal static Hashtable Member(int uid, string name, bool received = false, string scene = "QuestSelectScene")
        {
            var user = new RoomUserDto { Uid = uid, UserName = name, RoomId = uid.ToString(), UserDeck = Deck(uid, 1, 21), IsReceivedBattleParameter = received, SceneState = scene };
            return new Hashtable { { "RoomUserDto", JsonConvert.SerializeObject(user) } };
        }

        internal static void Until(Func<bool> done, string what)
        {
            if (!Player.RunUntil(done, 15))
                throw new Xunit.Sdk.XunitException(what + string.Concat(Player.Exceptions.Select(x => Environment.NewLine + x)));
        }

        /// <summary>
        /// The quest select scene as loaded: the mode panel shown, the others hidden. The Photon
        /// manager the screen makes in code holds no lobby, room or events yet, as in Unity (the
        /// Unity stand-in gives code-made components the placeholders a scene would).
        /// </summary>
        private static QuestSelectManager Scene()
        {
            new GameObject("JunkManager").AddComponent<JunkManager>();
            var scene = new GameObject("QuestSelectScene");
            scene.SetActive(false);
            var manager = scene.AddComponent<QuestSelectManager>();
            foreach (var panel in new Component[] { manager.QuestTypeSelect, manager.EventSchedule, manager.MainQuestSelect, manager.MainAreaSelect,
                         manager.EventQuestSelect, manager.EventAreaSelect, manager.QuestHelperSelect, manager.QuestSelectDeckSelect,
                         manager.MultiRecruitTypeSelect, manager.MultiJoinRecruitSelect, manager.MultiRecruitRoom, manager.InputPopupController })
                panel.gameObject.SetActive(false);
            manager.MultiRecruitRoom.MultiRecruitRoomPrefabControllers = Enumerable.Range(1, 5).Select(i => new GameObject("Member" + i).AddComponent<MultiRecruitRoomPrefabController>()).ToArray();
            scene.SetActive(true);
            Until(() => manager.MultiQuestPhotonManager != null, "no Photon manager");
            var photon = manager.MultiQuestPhotonManager;
            foreach (var placeholder in new Component[] { photon.Lobby, photon.Room, photon.Events })
            {
                placeholder.gameObject.SetActive(false);
                UnityEngine.Object.Destroy(placeholder.gameObject);
            }
            photon.Lobby = null;
            photon.Room = null;
            photon.Events = null;
            Player.Step();
            return manager;
        }

        [Fact]
        public void HostRecruitsNearbyAndStartsTheBattleOnceAGuestHasJoined()
        {
            var manager = Scene();
            manager.QuestModeSelect.MultiRecruit.onClick.Invoke();
            Until(() => manager.QuestTypeSelect.gameObject.activeSelf, "no type select");
            Player.Step();
            manager.QuestTypeSelect.MainQuest.onClick.Invoke();
            Until(() => manager.QuestSelectApi.QuestSelectDto != null && manager.MainQuestSelect.gameObject.activeSelf, "no stages");
            manager.OnSelectArea(manager.QuestSelectApi.QuestSelectDto.StageMasterDtos[0].QuestMasterDtos[0]);
            Until(() => manager.QuestSelectDeckSelect.gameObject.activeSelf, "no party select");
            manager.OnSelectDeck(1);
            Until(() => manager.MultiRecruitTypeSelect.gameObject.activeSelf, "no recruit types");
            Player.Step();

            manager.MultiRecruitTypeSelect.VicinityRecruit.onClick.Invoke();
            var room = manager.MultiRecruitRoom;
            Until(() => PhotonNetwork.inRoom && room.gameObject.activeSelf, "no recruit room");
            Assert.Equal("1001", PhotonNetwork.room.name);
            Assert.True(room.HostButtonPanel.activeSelf);
            Assert.Equal(0.3f, room.EnterButtonCanvasGroup.alpha);

            var guest = PhotonCloud.JoinRoom("1001", Member(3003, "仲間"));
            Until(() => room.EnterButtonCanvasGroup.alpha == 1f, "the guest not shown");
            Player.Step();
            StartHost.Serve(Data);
            room.EnterButton.onClick.Invoke();
            Until(() => _events.Contains(7), "no battle start sent"); // LoadBattleScene
            Assert.False(PhotonNetwork.room.open);
            Assert.Equal(new[] { 1001, 3003 }, manager.MultiQuestPhotonManager.RoomUsers.Values.Select(x => x.Uid).Distinct());

            guest.SetCustomProperties(Member(3003, "仲間", received: true));
            Until(() => Player.SceneLoads.Contains("PreBattleScene"), "no co-op battle");
            Assert.True(BattleDataHolder.Instance.IsMultiQuest);
        }

        /// <summary>
        /// The room's list naming the host twice before the guest: each takes one place in turn,
        /// and the guest's place holds the guest with its own character (it held the host's
        /// second listing with the guest's character).
        /// </summary>
        [Fact]
        public void AMemberListedTwiceTakesOnePlaceAndTheNextMemberItsOwn()
        {
            var manager = new GameObject("MultiQuestPhotonManager").AddComponent<MultiQuestPhotonManager>();
            var listed = new[] { Uid, Uid, 3003 }.Select(uid => new RoomUserDto { Uid = uid, UserName = "ユーザー" + uid, UserDeck = Deck(uid, 1, 11) }).ToList();

            var members = manager.GetRoomUsers(listed);

            Assert.Equal(new[] { (Uid, 1, Uid * 10 + 11L), (3003, 2, 3003 * 10 + 11L) },
                members.OrderBy(x => x.Key).Select(x => (x.Value.Uid, x.Value.OrderNumber, x.Value.UserCharacterDto.Id)));
        }

        /// <summary>
        /// With the device's location off the recruit button says the location failed; once it is
        /// on, the button opens the quest types.
        /// </summary>
        [Fact]
        public void RecruitWithLocationOffSaysSoAndWorksOnceItIsOn()
        {
            var manager = Scene();
            Player.LocationEnabled = false;
            manager.QuestModeSelect.MultiRecruit.onClick.Invoke();
            var notice = NoticeManager.Instance.NoticeShortController;
            Until(() => notice.gameObject.activeSelf, "no notice");
            Assert.Equal("位置情報取得失敗", notice.TitleText.text);
            Press(notice.OkButton);

            Player.LocationEnabled = true;
            manager.QuestModeSelect.MultiRecruit.onClick.Invoke();
            Until(() => manager.QuestTypeSelect.gameObject.activeSelf, "no type select");
        }

        /// <summary>
        /// A remote host's room in the co-op lobby, listing its quest and place (a team other
        /// than the guest's, so only its place can make it nearby).
        /// </summary>
        private static PhotonPlayer HostsRoom(int hostUid, float latitude)
        {
            var parameter = new MultiQuestRoomParameter
            {
                HostUid = hostUid, HostName = "ホスト" + hostUid, TeamId = 77, Latitude = latitude, StageName = "草原",
                LeaderCharacter = Deck(hostUid, 1, 21).UserDeckDetails[0].UserEquipCharacter,
                QuestMaster = new QuestMasterDto { QuestType = QuestType.メイン, StageId = 5, AreaId = 3, Name = "草原の入口" },
            };
            var options = new RoomOptions
            {
                customRoomProperties = new Hashtable { { "MultiQuestRoomParameter", JsonConvert.SerializeObject(parameter) } },
                customRoomPropertiesForLobby = new[] { "MultiQuestRoomParameter" }, isOpen = true, isVisible = true, maxPlayers = 5,
            };
            return PhotonCloud.CreateRoom(hostUid.ToString(), options, new TypedLobby("MultiQuest", LobbyType.Default), Member(hostUid, "ホスト" + hostUid));
        }

        /// <summary>
        /// A guest searches nearby: of a room at its place and one 0.1 degree (11 km) away only the
        /// first is listed; a tap on it joins the host's room. The host's battle start is taken
        /// once it comes (the guest marks it received), and the guest loads its co-op battle with
        /// the host's members once every member has received it.
        /// </summary>
        [Fact]
        public void AGuestJoinsTheRoomFoundNearbyAndFollowsTheHostsStart()
        {
            var host = HostsRoom(2002, 0f);
            HostsRoom(4004, 0.1f);
            var manager = Scene();
            manager.MultiJoinRecruitSelect.MultiJoinRecruitSelectPrefab = TeamTradeHost.Prefab<MultiJoinRecruitSelectPrefabController>(x => x.CharacterIconPrefab = TeamTradeHost.Prefab<CharacterIconController>());
            manager.QuestModeSelect.MultiJoin.onClick.Invoke();
            Until(() => manager.QuestSelectDeckSelect.gameObject.activeSelf, "no party select");
            Player.Step();
            manager.QuestSelectDeckSelect.NearSearchButton.onClick.Invoke();
            Until(() => manager.MultiJoinRecruitSelect.gameObject.activeSelf && manager.MultiJoinRecruitSelect.GetComponentsInChildren<MultiJoinRecruitSelectPrefabController>().Any(), "no rooms listed");
            Player.Step();
            var row = manager.MultiJoinRecruitSelect.GetComponentsInChildren<MultiJoinRecruitSelectPrefabController>().Single();
            Assert.Contains("ホスト2002", row.UserName.text);

            row.SelfButton.onClick.Invoke();
            var room = manager.MultiQuestPhotonManager.Room;
            Until(() => PhotonNetwork.inRoom && manager.MultiRecruitRoom.gameObject.activeSelf, "not in the host's room");
            Assert.Equal("2002", PhotonNetwork.room.name);
            Assert.False(room.IsHost);

            var start = new CreateBattleParameter
            {
                BattleId = 9090, QuestType = QuestType.メイン, StageId = 5, AreaId = 3, DeckId = 4,
                RoomUsers = new Dictionary<DeckPosition, RoomUserDto>
                {
                    { DeckPosition.Position1, new RoomUserDto { Uid = 2002, UserName = "ホスト2002", OrderNumber = 1 } },
                    { DeckPosition.Position2, new RoomUserDto { Uid = Uid, UserName = "テスター", OrderNumber = 2 } },
                },
            };
            PhotonCloud.RaiseEvent(host, 7, JsonConvert.SerializeObject(new LoadBattleSceneParameter(start))); // LoadBattleScene
            Until(() => room.GetPlayerList().Single(x => x.Uid == Uid).IsReceivedBattleParameter, "the start not taken");
            Player.RunUntil(() => false, 1.5);
            Assert.DoesNotContain("PreBattleScene", Player.SceneLoads);

            StartHost.Serve(Data);
            host.SetCustomProperties(Member(2002, "ホスト2002", received: true));
            Until(() => Player.SceneLoads.Contains("PreBattleScene"), "no co-op battle");
            Assert.True(BattleDataHolder.Instance.IsMultiQuest);
            Assert.Equal(new[] { 2002, Uid }, manager.MultiQuestPhotonManager.RoomUsers.OrderBy(x => x.Key).Select(x => x.Value.Uid));
            Assert.Equal(new[] { "/api/BattleApi/CreateMultiQuestBattle 200" }, Requests("/api/BattleApi/CreateMultiQuestBattle"));
        }
    }
}
