/*
 * Tests the raid deck panel's start button end to end: hosting, joining, a missing bundle
 * manifest, a late join and an over-cost deck. OpenDeckPanel registers server answers for the raid
 * check, the recruiting list, battle creation and the bundle manifest. It then builds the raid
 * scene and sets the quest, stage ids and helper a player would have chosen. Each test sets the
 * display, calls OnClickRaidStart, and follows the outcome through PhotonNetwork, the loaded
 * scenes, GlobalObject, RaidRankingDataHolder and the notice panel. PhotonCloud is reset in the
 * constructor and in Dispose, so rooms made by one test do not reach the next.
 */
using System;
using System.IO;
using System.Linq;
using Burst.Shared.Dto.Battle.Core;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.Item;
using Burst.Shared.Dto.Quest;
using Burst.Shared.Dto.Raid;
using Burst.Shared.Dto.User;
using Burst.Tests.QuestFriend;
using Burst.Tests.Start;
using ExitGames.Client.Photon;
using Photon.StandIn;
using PhotonWrapper;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static Burst.Shared.Common.AppCode;

namespace Burst.Tests.Raid
{
    /// <summary>
    /// Hosting and joining a raid: the deck panel's start asks the server for the raid battle, the
    /// raid lobby is joined and the raid's Photon room created (host) or joined (the host's room),
    /// and the battle scene is loaded with the battle and the room's members.
    /// </summary>
    public class RaidRoomTests : QuestFriendHost
    {
        /// <summary>
        /// The raid quest used for both hosting and joining: stage 2, type 1, area 2, costing four
        /// of ticket 1. These are the same ids OpenDeckPanel selects and that Battle's quest master
        /// carries.
        /// </summary>
        private static readonly RaidQuestMasterDto Quest = new RaidQuestMasterDto { StageId = 2, TypeId = 1, AreaId = 2, Name = "王剣", QuestTicketId = 1, QuestTicketNum = 4, IsDisplay = true };

        public RaidRoomTests()
        {
            // Clears any rooms left behind before this test builds its own.
            PhotonCloud.Reset();
        }

        public override void Dispose()
        {
            base.Dispose();
            // Clears again at teardown, so rooms this test made, such as the join test's pre-made
            // host room, are gone for the next test.
            PhotonCloud.Reset();
        }

        /// <summary>
        /// A one-character deck whose leader, character 11, has the given cost. The cost-cap test
        /// passes 41; the others use the default of 5.
        /// </summary>
        private static UserDeckDto Deck(int cost)
        {
            var leader = new UserEquipCharacterDto { CharacterId = 11, CharacterMasterDto = new CharacterMasterDto { Id = 11, Cost = cost } };
            return new UserDeckDto { DeckId = 1, UserDeckDetails = new[] { new UserDeckDetailDto { DeckId = 1, DeckPositionId = DeckPosition.Position1, UserEquipCharacter = leader } } };
        }

        /// <summary>
        /// The server's answer to battle creation. Its BattleId becomes the Photon room name (501
        /// when hosting, 77 when joining), and timeUp marks a join that came too late.
        /// </summary>
        private static BattleApiModel Battle(long battleId, bool timeUp = false)
        {
            return new BattleApiModel
            {
                BattleId = battleId, IsRaidBattle = true, IsTimeUp = timeUp, RaidEndDateTime = new DateTime(2099, 1, 1),
                QuestMaster = new QuestMasterBase { QuestType = QuestType.レイド, StageId = 2, TypeId = 1, AreaId = 2, QuestName = "王剣の討伐" },
                Players = new BattleCharacterBase[0],
            };
        }

        /// <summary>The raid screen after the player chose the quest and a helper; the deck panel open.</summary>
        private static UIRaidModeManager OpenDeckPanel(BattleApiModel battle, UserRaidBattleDto recruiting = null, int deckCost = 5)
        {
            // Three of the quest's ticket 1; a join row later asks for two of them.
            var ticket = new UserEquipQuestTicketDto { ItemCount = 3, QuestTicketMaster = new QuestTicketMasterDto { Id = 1, Name = "勇気の証" } };
            var check = new RaidCheckDto { RaidState = RaidTutorialState.End, QuestTicketDtos = new[] { ticket }, TeamFriendDto = new UserTeamFriendDto(), HelperDtos = new QuestHelperDto[0] };
            // With no recruiting raid given, the list answer is empty.
            var recruits = new RaidBattleJoinDto { RaidBattleList = recruiting == null ? new UserRaidBattleDto[0] : new[] { recruiting } };
            // The manifest answer lets the bundle load pass; the retry test deletes the file
            // behind it to make that load fail.
            BeginOnQuestFriendData(Answers(
                ("api/RaidApi/RaidCheck", check, typeof(RaidCheckDto)),
                ("api/RaidApi/GetRaidBattleList", recruits, typeof(RaidBattleJoinDto)),
                ("api/RaidBattleApi/CreateRaidBattle", battle, typeof(BattleApiModel)),
                ("assetbundles/Android/Android", "stand-in asset bundle manifest", null)), new[] { Deck(deckCost) });
            var manager = RaidModeTests.CreateScene();
            Assert.True(Player.RunUntil(() => manager.RaidModePanel.gameObject.activeSelf, 10), "no mode select");
            // These fields hold the player's choice of quest and helper, set directly instead of
            // through the quest and helper panels.
            manager.RaidMasterList = new[] { Quest };
            (manager.StageId, manager.TypeId, manager.AreaId) = (2, 1, 2);
            manager.HelperDto = new QuestHelperDto { HelperUid = 3003, FriendPoint = 20 };
            return manager;
        }

        private static RaidRoomUserDto Profile(PhotonPlayer player)
        {
            // A player's RaidRoomUserDto is read back from its Photon custom properties, where it
            // is stored serialized under this key.
            return player.GetDeserializedProperty<RaidRoomUserDto>("RaidRoomUserDto");
        }

        [Fact]
        public void TheHostCreatesTheRaidsRoomAndGoesToTheBattleAsItsOnlyMember()
        {
            var manager = OpenDeckPanel(Battle(501));
            manager.Display = UIRaidModeManager.RaidDisplay.RaidHostDeck;
            // The host deck display makes the start create a new raid rather than join one.
            manager.OnClickRaidStart(1);

            Assert.True(Player.RunUntil(() => Player.SceneLoads.Contains("PreBattleScene"), 10), "no battle scene");
            // The room is named after the created battle id, 501, and sits in the RaidBattle
            // lobby.
            Assert.Equal("501", PhotonNetwork.room.name);
            Assert.Equal("RaidBattle", PhotonNetwork.lobby.name);
            var self = Profile(PhotonNetwork.player);
            // The host's profile names itself as both host and user, with its deck leader 11.
            Assert.Equal((501L, Uid, Uid, 11), (self.RoomId, self.HostUid, self.Uid, self.LeaderCharacterId));
            Assert.True(RaidBattlePhotonManager.Instance.Room.IsHost);
            // GachaPoint goes from 1000, the value still held when a join is refused, to 1020: the
            // helper's FriendPoint of 20 is added.
            Assert.Equal(1020, GlobalObject.Instance.UserInfo.GachaPoint);
            var ranking = UnityEngine.Object.FindObjectOfType<RaidRankingDataHolder>();
            // The ranking holder lists only the host.
            Assert.Equal(new[] { Uid }, ranking.RankingMemberDtos.Select(x => x.JoinUid));
            Assert.Equal("王剣の討伐", GlobalObject.Instance.LastSelectedStageName);
            Assert.Equal("NORMAL", GlobalObject.Instance.LastSelectedAreaName);
            Assert.Empty(Player.Exceptions);
        }

        [Fact]
        public void AJoinerPicksARecruitingRaidForHalfItsTicketsEntersTheHostsRoomAndIsAddedToTheMembers()
        {
            // A room named 77 is created beforehand in the RaidBattle lobby, as the host's open
            // room, so the join has a room to enter.
            var host = PhotonCloud.CreateRoom("77", new RoomOptions { maxPlayers = 10 }, new TypedLobby("RaidBattle", LobbyType.Default), new Hashtable());
            // The recruiting raid has the host, 2002, as its only member, with leader 21; it is
            // served by the recruit list.
            var raid = new UserRaidBattleDto
            {
                RaidId = 77, HostUid = 2002, RaidMasterDto = Quest, TimeLimit = new DateTime(2099, 1, 1), MaxEnemyHp = 1000, CurrentEnemyHp = 900,
                BattleMemberDtos = new[] { new UserRaidBattleMemberDto { RaidId = 77, JoinUid = 2002, NickName = "ホスト", TotalAttackPoint = 300, LeaderCharacterDto = new UserEquipCharacterDto { CharacterId = 21 } } },
            };
            var manager = OpenDeckPanel(Battle(77), raid);
            // The join panel fetches the list each time it is enabled, so also once as the scene's
            // objects are made; answers that overlap each add their rows. That first answer is
            // taken (the empty image hidden) before the panel shows and fetches it again.
            Assert.True(Player.RunUntil(() => !manager.RaidJoinPanel.EmptyImage.activeSelf, 10), "no first list");
            manager.RaidModePanel.JoinButton.onClick.Invoke();
            Assert.True(Player.RunUntil(() => manager.RaidJoinPanel.gameObject.activeSelf, 10), "no join list");
            RaidJoinPrefabController[] rows = null;
            // Polls until there is exactly one row. If overlapping list answers added a second
            // row, the count would pass 1 and the wait would time out.
            Assert.True(Player.RunUntil(() => (rows = manager.RaidJoinPanel.GetComponentsInChildren<RaidJoinPrefabController>(true)).Length == 1, 5), "not one row");
            var row = rows[0];
            // One of six places is taken, by the host.
            Assert.Equal(("ホスト：<color=white>ホスト</color>", "参加：<color=white>1</color>/6"), (row.NameLabel.text, row.JoinLabel.text));
            // The joiner pays half the quest's four tickets: 4 / 2 = 2.
            Assert.Equal("消費：<color=white>勇気の証 x2</color>", row.TicketLabel.text);
            Assert.True(row.CurrentButton.interactable);
            row.CurrentButton.onClick.Invoke();
            Assert.True(Player.RunUntil(() => manager.RaidHostFriendPanel.gameObject.activeSelf, 10), "no helpers");

            manager.HelperDto = new QuestHelperDto { HelperUid = 3003, FriendPoint = 20 };
            // Switching to the join display makes the start enter CurrentRaidBattleDto's room
            // instead of creating a new one.
            manager.Display = UIRaidModeManager.RaidDisplay.RaidJoinDeck;
            manager.OnClickRaidStart(1);

            Assert.True(Player.RunUntil(() => Player.SceneLoads.Contains("PreBattleScene"), 10), "no battle scene");
            Assert.Equal("77", PhotonNetwork.room.name);
            // The room now holds the pre-made host plus the joiner.
            Assert.Equal(2, PhotonNetwork.room.playerCount);
            Assert.False(RaidBattlePhotonManager.Instance.Room.IsHost);
            // The joiner is appended after the existing members.
            Assert.Equal(new[] { "ホスト", "テスター" }, manager.CurrentRaidBattleDto.BattleMemberDtos.Select(x => x.NickName));
            var ranking = UnityEngine.Object.FindObjectOfType<RaidRankingDataHolder>();
            // Ranking members follow the same order, checked by leader id: the host's 21, then the
            // joiner's 11.
            Assert.Equal(new[] { 21, 11 }, ranking.RankingMemberDtos.Select(x => x.LeaderCharacter.CharacterMasterDto.Id));
            Assert.Equal(Uid, Profile(PhotonNetwork.player).Uid);
            Assert.Empty(Player.Exceptions);
        }

        [Fact]
        public void BundlesThatFailToLoadHoldTheBattleSceneBackBehindARetry()
        {
            var manager = OpenDeckPanel(Battle(501));
            // Deleting the manifest file on the server makes its request fail.
            File.Delete(Path.Combine(StartHost.Server.DataRoot, "assetbundles", "Android", "Android.json"));
            Player.ClockRate = 10;
            manager.Display = UIRaidModeManager.RaidDisplay.RaidHostDeck;
            manager.OnClickRaidStart(1);

            var notice = NoticeManager.Instance.NoticeShortController;
            // The room is already joined when the notice shows, so the bundle failure falls
            // between entering the Photon room and loading the scene.
            Assert.True(Player.RunUntil(() => notice.gameObject.activeSelf && PhotonNetwork.inRoom, 10), "no notice");
            Assert.Equal("リトライ", notice.OKButtonText.text);
            // A further half second confirms the battle scene stays unloaded while the retry
            // notice is up.
            Player.RunUntil(() => false, 0.5);
            Assert.DoesNotContain("PreBattleScene", Player.SceneLoads);
        }

        [Fact]
        public void AJoinTooLateIsRefusedAndLeadsBackToTheModeSelect()
        {
            // timeUp makes the server's battle answer report that the raid has ended.
            var manager = OpenDeckPanel(Battle(77, timeUp: true));
            // The raid to join is set directly, with an empty member list.
            manager.CurrentRaidBattleDto = new UserRaidBattleDto { RaidId = 77, HostUid = 2002, RaidMasterDto = Quest, BattleMemberDtos = new UserRaidBattleMemberDto[0] };
            manager.Display = UIRaidModeManager.RaidDisplay.RaidJoinDeck;
            // The panels are set as they would be at this step, so the return to the mode select
            // can be seen.
            manager.RaidModePanel.gameObject.SetActive(false);
            manager.RaidHostDeckPanel.gameObject.SetActive(true);
            manager.OnClickRaidStart(1);

            var notice = NoticeManager.Instance.NoticeShortController;
            Assert.True(Player.RunUntil(() => notice.gameObject.activeSelf, 10), "no notice");
            Assert.Equal("乱入失敗", notice.TitleText.text);
            Press(notice.OkButton);
            Assert.True(Player.RunUntil(() => manager.RaidModePanel.gameObject.activeSelf, 10), "not back");
            // No room is left joined, and no friend points were added.
            Assert.False(PhotonNetwork.inRoom);
            Assert.Equal(1000, GlobalObject.Instance.UserInfo.GachaPoint);
        }

        [Fact]
        public void ADeckOverTheCostCapIsRefusedBeforeAnyRequest()
        {
            // A single leader costing 41 puts the deck over the cap.
            var manager = OpenDeckPanel(Battle(501), deckCost: 41);
            manager.Display = UIRaidModeManager.RaidDisplay.RaidHostDeck;
            manager.OnClickRaidStart(1);

            var notice = NoticeManager.Instance.NoticeShortController;
            Assert.True(Player.RunUntil(() => notice.gameObject.activeSelf, 10), "no notice");
            Assert.Equal("コストオーバー", notice.TitleText.text);
            // The check happens on the client: no creation request was sent and Photon was never
            // connected.
            Assert.Empty(Requests("/api/RaidBattleApi/CreateRaidBattle"));
            Assert.False(PhotonNetwork.connected);
        }
    }
}
