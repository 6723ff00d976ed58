using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Scripts.Components.MultiQuestSceneName.PhotonVersion;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Battle.BattleCore.Multi.StageGimmicks.Barrier;
using Assets.Scripts.Core.Utility;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Quest;
using Burst.Tests.BattleCore;
using Burst.Tests.Start;
using Photon.StandIn;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static Burst.Shared.Common.AppCode;

namespace Burst.Tests.MultiArena
{
    /// <summary>
    /// The co-op battle of data-coop over the Photon stand-in, the local player (uid 1001,
    /// position 1) its host and a stand-in guest (uid 3003, position 2) in its room. Each player's
    /// three hits (95 each, as in the battle core's strong-enemy battle) on an enemy of 1000 HP;
    /// the enemy's hit on a player 73.
    /// </summary>
    public class CoopBattleTests : BattleCoreHost
    {
        private const int GuestUid = 3003;
        private static readonly string Coop = Path.Combine(Path.GetDirectoryName(StartHost.DataRoot), "..", "MultiArena", "data-coop");
        private readonly List<byte> _sent = new List<byte>();
        private readonly List<StageGimmickExecution> _gimmicks = new List<StageGimmickExecution>();
        private bool _isGuestGimmickReady;
        private PhotonPlayer _guest;

        public CoopBattleTests()
        {
            PhotonCloud.Reset();
        }

        public override void Dispose()
        {
            PhotonNetwork.OnEventCall -= Answer;
            PhotonCloud.Reset();
            base.Dispose();
        }

        /// <summary>
        /// The room as the quest screen leaves it for the battle (CoopQuestTests): the host's
        /// lobby, room and events on one object, the guest joined, the room closed, the members
        /// taken and the message queue held while the scenes load.
        /// </summary>
        private void CoopRoom()
        {
            Player.LocationEnabled = true;
            LocationServiceManager.Validated = true;
            var manager = new GameObject("MultiQuestPhotonManager").AddComponent<MultiQuestPhotonManager>();
            foreach (var placeholder in new Component[] { manager.Lobby, manager.Room, manager.Events })
            {
                placeholder.gameObject.SetActive(false);
                Object.Destroy(placeholder.gameObject);
            }
            Player.Step();
            PhotonNetwork.ConnectUsingSettings("1.0");
            CoopQuestTests.Until(() => PhotonNetwork.insideLobby, "no lobby");
            var lobby = new GameObject("PhotonLobby");
            manager.Lobby = lobby.AddComponent<MultiQuestPhotonLobby>();
            manager.Room = lobby.AddComponent<MultiQuestPhotonRoom>();
            manager.Events = lobby.AddComponent<MultiQuestPhotonEvents>();
            Player.Step();
            manager.Room.CreateRoom(CoopQuestTests.Deck(Uid, 1, 11), null, new QuestMasterDto { QuestType = QuestType.メイン, StageId = 1, AreaId = 1 }, "草原", default);
            CoopQuestTests.Until(() => PhotonNetwork.inRoom, "no room");
            _guest = PhotonCloud.JoinRoom(Uid.ToString(), CoopQuestTests.Member(GuestUid, "仲間"));
            Player.Step();
            manager.Room.CloseRoom();
            manager.RoomUsers = manager.GetRoomUsers(manager.Room.GetPlayerList());
            PhotonNetwork.isMessageQueueRunning = false;
            Object.DontDestroyOnLoad(lobby);
            Object.DontDestroyOnLoad(manager);
            PhotonNetwork.OnEventCall += Answer;
            // The battle scene's vibration, which a co-op turn's countdown starts with.
            new GameObject("VibrateController").AddComponent<VibrateController>();
        }

        /// <summary>
        /// Hears the host's events; the guest's client answers each turn change handshake as the
        /// host's does (ready to change, the stage gimmick run, the aura gimmick seen, the chase drawn, hearts absorbed, change completed).
        /// </summary>
        private void Answer(byte code, object content, int sender)
        {
            if (sender != PhotonNetwork.player.ID)
            {
                return;
            }

            _sent.Add(code);
            if (code == 28) // StageGimmickTurnChangeRoutine
            {
                _gimmicks.Add(content.HandleEvent<StageGimmickExecution>());
            }
            if (code == 29 && _isGuestGimmickReady || code == 19 || code == 32 || code == 35 || code == 42 || code == 45) // ReadyStageGimmick once the test lets it, ReadyChangeTurn, ReadyAuraGimmick, ReadySelfChaseChance, ReadyHeartAbsorbed, CompletedChangeTurn
            {
                PhotonCloud.RaiseEvent(_guest, code, content);
            }
        }

        private static void Tap(DeckPosition position)
        {
            var command = UIRootManager.Instance.CommandControllers.Single(x => x.DeckPosition == position);
            for (var i = 0; i < command.AttackMaxCount; i++)
            {
                command.SelfButton.onClick.Invoke();
            }
        }

        private void GuestInBattleScene()
        {
            _guest.SetCustomProperties(CoopQuestTests.Member(GuestUid, "仲間", received: true, scene: "BattleScene"));
        }

        /// <summary>
        /// The host's battle marks its scene loaded (the battle's Photon manager was never set: the
        /// scene change threw and no co-op battle began) and waits until the guest's is loaded
        /// too; the host plays the
        /// first turn: its taps go to the room, come back to be calculated and hit. Once both are
        /// ready the turn goes to the enemy, whose attack the host runs, and then to the guest, the
        /// second in order: the host's taps then send nothing.
        /// </summary>
        [Fact]
        public void TheHostPlaysTheFirstTurnThroughTheRoomAndTheSecondGoesToTheGuest()
        {
            var battle = Open(Coop, CoopRoom);
            var room = MultiQuestPhotonManager.Instance.Room;
            CoopQuestTests.Until(() => room.GetPlayerList()[0].SceneState == "BattleScene", "the host's scene not loaded");
            Player.RunUntil(() => false, 2);
            Assert.False(battle.Battle.IsBattleLoaded);

            GuestInBattleScene();
            // The host's turn opens (auto attack is none of co-op's commands).
            CoopQuestTests.Until(() => battle.Battle.IsBattleLoaded && !battle.Turn.IsChanging.Value && !UIRootManager.Instance.IsAttackMode
                && battle.Players.All(x => x.IsInitialized && x.IsBasePosition), "the battle not started");
            Assert.True(battle.Turn.IsMine);
            var enemy = battle.Enemies.Single();
            var players = battle.Players.ToArray();
            // One attacker after the other: a hit inside another's critical window would be critical.
            Tap(DeckPosition.Position1);
            CoopQuestTests.Until(() => players[0].IsAttackEnd && enemy.Character.HitPoint == 1000 - 3 * 95, "the first attacker's hits not done");
            for (var i = 0; i < 200; i++) Player.Step();
            Tap(DeckPosition.Position2);

            CoopQuestTests.Until(() => battle.Turn.Count.Value == 2 && battle.Turn.IsPlayer.Value && !battle.Turn.IsChanging.Value, "no second turn");
            Assert.Equal(1000 - 6 * 95, enemy.Character.HitPoint);
            Assert.Equal(1, players.Count(x => x.Character.HitPoint == x.Character.MaxHitPoint.Get() - 73));
            Assert.Equal((GuestUid, 2), (battle.Turn.PlayUserId, battle.Turn.OrderNumber));
            Assert.False(battle.Turn.IsMine);
            // ExecuteAttack and CalculateAttack: the players' six hits and the enemy's one.
            Assert.Equal(new[] { 7, 7 }, new byte[] { 9, 10 }.Select(code => _sent.Count(x => x == code)));

            Tap(DeckPosition.Position1);
            Player.RunUntil(() => false, 1);
            Assert.Equal(7, _sent.Count(x => x == 9));
            Assert.Empty(Player.Exceptions);
        }

        /// <summary>
        /// A barrier of 0.5 on the enemy at 1 (its only stakeholder, the enemy at 2 beside it):
        /// the host's hits on it are halved (47). At each turn change the host runs the barrier
        /// and sends its holders to the room, then waits for every member's ready: without the
        /// guest's the enemy's turn does not begin; with it the host sends the completion, and
        /// the guest's turn opens with the barrier again on the enemy at 1.
        /// </summary>
        [Fact]
        public void TheHostsBarrierGoesToTheRoomAndItsTurnChangeWaitsForTheGuestsReady()
        {
            var battle = Open(Coop + "-barrier", CoopRoom);
            GuestInBattleScene();
            CoopQuestTests.Until(() => battle.Battle.IsBattleLoaded && !battle.Turn.IsChanging.Value && !UIRootManager.Instance.IsAttackMode
                && battle.Players.All(x => x.IsInitialized && x.IsBasePosition), "the battle not started");
            var barrier = Assert.IsType<MultiGimmickFullBarrier>(battle.Battle.StageGimmick.ActivatingStageGimmick);
            var enemies = battle.Enemies.OrderBy(x => x.Character.DeckPosition).ToArray();
            Assert.Equal(enemies[0], barrier.MasterCharacterControllers.Single());
            Tap(DeckPosition.Position1);
            CoopQuestTests.Until(() => battle.Players.First().IsAttackEnd && enemies[0].Character.HitPoint == 1000 - 3 * 47, "the first attacker's hits not done");
            for (var i = 0; i < 200; i++) Player.Step();
            Tap(DeckPosition.Position2);

            CoopQuestTests.Until(() => _sent.Contains(29), "the host not ready"); // ReadyStageGimmick
            Player.RunUntil(() => false, 2);
            Assert.True(battle.Turn.IsChanging.Value);
            Assert.DoesNotContain((byte)30, _sent); // CompleteStageGimmick
            Assert.All(battle.Players, x => Assert.Equal(1000, x.Character.HitPoint));

            _isGuestGimmickReady = true;
            PhotonCloud.RaiseEvent(_guest, 29, "1");
            CoopQuestTests.Until(() => battle.Turn.Count.Value == 2 && battle.Turn.IsPlayer.Value && !battle.Turn.IsChanging.Value, "no second turn");
            Assert.Equal((1000 - 6 * 47, 1000), (enemies[0].Character.HitPoint, enemies[1].Character.HitPoint));
            Assert.Equal(new[] { BattleConstBase.PlayerType.Enemy, BattleConstBase.PlayerType.Player }, _gimmicks.Select(x => x.PlayerType));
            Assert.All(_gimmicks, x => Assert.Equal(new[] { 1 }, x.MasterDeckPositions));
            Assert.Equal(2, _sent.Count(x => x == 30));
            Assert.Equal(enemies[0], barrier.MasterCharacterControllers.Single());
            Assert.Empty(Player.Exceptions);
        }

        /// <summary>
        /// Stamps: the co-op battle's stamp view loads each category's stamps and builds a sheet of
        /// buttons on them (it was never created: no stamp loaded, a stamp received was dropped).
        /// With the panel open, the host's tap sends its stamp to the room; the stamp comes back
        /// and shows with the host's name cut to three letters, and the guest's with its own.
        /// </summary>
        [Fact]
        public void AStampTappedGoesToTheRoomAndShowsWithItsSendersName()
        {
            Open(Coop, CoopRoom);
            GuestInBattleScene();
            CoopQuestTests.Until(() => UIRootManager.Instance != null && UIRootManager.Instance.StampView != null && UIRootManager.Instance.StampView.IsReady, "no stamps");
            var view = UIRootManager.Instance.StampView;
            view.ExecutionButton.onClick.Invoke();
            CoopQuestTests.Until(() => view.CanExecute, "the panel not open");
            var button = view.ScrollView.GetComponentsInChildren<StampSheetPrefabController>(true).First().Parent.GetChild(2);
            var sprite = button.GetComponent<UnityEngine.UI.Image>().sprite;
            Assert.NotNull(sprite);

            button.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            PhotonCloud.RaiseEvent(_guest, 6, Newtonsoft.Json.JsonConvert.SerializeObject(new StampMessage { UserId = GuestUid, Name = "仲間", Category = 4, Id = 10 })); // Stamp
            CoopQuestTests.Until(() => view.StampMessageRectTransform.childCount == 2, "no stamps shown");
            var shown = Enumerable.Range(0, 2).Select(i => view.StampMessageRectTransform.GetChild(i).GetComponent<StampMessagePrefabController>()).ToArray();
            Assert.Equal(1, _sent.Count(x => x == 6));
            Assert.Equal((sprite, "テスタ."), (shown[0].StampImage.sprite, shown[0].SendUserNameLabel.text));
            view.TryGetStamp(BattleConst.StampCategoryType.行動, 10, out var guests);
            Assert.Equal((guests, "仲間"), (shown[1].StampImage.sprite, shown[1].SendUserNameLabel.text));
            Assert.Empty(Player.Exceptions);
        }
    }
}
