using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Components.GvGScene.PhotonVersion.FirstRound;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.GvG;
using Burst.Shared.Dto.User;
using Burst.Tests.BattleCore;
using Burst.Tests.Start;
using Newtonsoft.Json;
using Photon.StandIn;
using UniRx;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using static Burst.Shared.Common.AppCode;

namespace Burst.Tests.GvG
{
    /// <summary>
    /// The guild war's battles on the battle core's scene host (data-battle/&lt;scenario&gt;): a
    /// first-round battle against the team's boss, in the battle's Photon room, and a second-round battle.
    /// </summary>
    public class GvGBattleTests : BattleCoreHost
    {
        private static string Scenario(string name, [CallerFilePath] string sourceFile = null)
        {
            return Path.Combine(Path.GetDirectoryName(sourceFile), "data-battle", name);
        }

        /// <summary>
        /// The first round's battle scene: the room of battle 5150 created by the player (its
        /// leader: character 7), the scene's sixth enemy place holding the boss, the limit gimmick's
        /// spawner and gauge dots; the server answers from data-battle (turn results, and the battle
        /// screen's bundles with the boss's limit effects and sound).
        /// </summary>
        private static BattleManager OpenFirstRound(string scenario)
        {
            PhotonCloud.Reset();
            var manager = Open(Scenario(scenario));
            manager.enabled = false;
            StartHost.Serve(Path.GetDirectoryName(Scenario(scenario)));
            manager.EnemyParentObjects = manager.EnemyParentObjects.Concat(new[] { new GameObject("Boss") }).ToArray();
            // The limit gimmick's effects and its gauge's canvas.
            new GameObject("LimitGimmickSpawner").AddComponent<LimitGimmickSpawner>();
            UIRootManager.Instance.gameObject.AddComponent<Canvas>();
            UIRootManager.Instance.UiRaidGaugeController.LimitDotImages = Enumerable.Range(0, 3).Select(i => new GameObject("Dot" + i).AddComponent<Image>()).ToArray();
            var photon = new GameObject("GvGFirstRoundPhotonManager");
            var photonManager = photon.AddComponent<GvGFirstRoundPhotonManager>();
            // The scene's manager holds the room's own components, not placeholders (whose events would be heard twice).
            foreach (var placeholder in new Component[] { photonManager.Lobby, photonManager.Room, photonManager.Events })
            {
                placeholder.gameObject.SetActive(false);
                Object.Destroy(placeholder.gameObject);
            }
            var lobby = photon.AddComponent<GvGFirstRoundPhotonLobby>();
            var room = photon.AddComponent<GvGFirstRoundPhotonRoom>();
            var events = photon.AddComponent<GvGFirstRoundPhotonEvents>();
            photonManager.Lobby = lobby;
            photonManager.Room = room;
            photonManager.Events = events;
            Assert.True(Player.RunUntil(() => PhotonNetwork.connected, 5), "not connected");
            lobby.JoinLobby();
            Assert.True(Player.RunUntil(() => PhotonNetwork.insideLobby, 5), "no lobby");
            room.CreateRoom(5150, new UserDeckDto
            {
                UserDeckDetails = new[] { new UserDeckDetailDto { DeckPositionId = DeckPosition.Position1, UserEquipCharacter = new UserEquipCharacterDto { CharacterMasterDto = new CharacterMasterDto { Id = 7 } } } }
            });
            Assert.True(Player.RunUntil(() => PhotonNetwork.inRoom, 5), "no room");
            manager.enabled = true;
            // The first round has no auto play: its menu opens once the room hears the scene loaded.
            var ui = UIRootManager.Instance;
            Assert.True(Player.RunUntil(() => manager.IsReadyPlayers && manager.Players.All(x => x.IsInitialized && x.IsBasePosition)
                && manager.Turn.IsPlayer.Value && !manager.Turn.IsChanging.Value && !ui.IsAttackMode && SingletonMonoBehaviour<GlobalSceneHistory>.Instance.BackKeyEnabled, 30),
                $"the battle did not start: enemies {manager.Enemies?.Length} loads {string.Join(",", Player.SceneLoads)}" + string.Concat(Player.Exceptions.Select(x => "\n" + x)));
            return manager;
        }

        public override void Dispose()
        {
            base.Dispose();
            PhotonCloud.Reset();
        }

        /// <summary>
        /// Battle 6160 of the finals (one attack turn) against member ハル (1000 HP): the player's
        /// three hits of 95, then the turn's end sends the turn to the server, whose answer (ハル at
        /// 400 after the other members' attacks) ハル takes; it being the last attack turn, the
        /// battle is continued next time and its result, asked of the server, goes on through
        /// PreBattleScene to the result scene.
        /// </summary>
        [Fact]
        public void AFinalsTurnTakesTheServersEnemyStateAndItsLastTurnHandsOnTheResult()
        {
            var battle = Open(Scenario("second"));
            StartHost.Serve(Path.GetDirectoryName(Scenario("second")));
            var ui = UIRootManager.Instance;
            Assert.True(Player.RunUntil(() => battle.IsReadyPlayers && battle.Enemies.Any() && battle.Players.All(x => x.IsInitialized && x.IsBasePosition)
                && battle.Turn.IsPlayer.Value && !battle.Turn.IsChanging.Value && !ui.IsAttackMode, 30), "the battle did not start" + string.Concat(Player.Exceptions.Select(x => "\n" + x)));
            var enemy = battle.Enemies.Single();
            // The battle's data came through PreBattleScene, whose load it answered with the battle scene.
            typeof(BattleDataHolder).GetProperty("IsLoadedBattleScene", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(BattleDataHolder.Instance, true);

            TapAllAttacks();
            Assert.True(Player.RunUntil(() => enemy.Character.HitPoint == 1000 - 3 * 95, 20), "no hits");

            Assert.True(Player.RunUntil(() => Player.SceneLoads.Contains("GvGSecondRoundResultScene"), 40), "no result" + string.Concat(Player.Exceptions.Select(x => "\n" + x)));
            Assert.Equal(400, enemy.Character.HitPoint);
            Assert.Equal(new[] { "/api/GvGSecondRoundBattleApi/TurnResult 200" }, Requests("/api/GvGSecondRoundBattleApi/TurnResult"));
            Assert.Equal(new[] { "/api/GvGSecondRoundBattleApi/Result 200" }, Requests("/api/GvGSecondRoundBattleApi/Result"));
            Assert.Equal(new[] { "PreBattleScene", "GvGSecondRoundResultScene" }, Player.SceneLoads.Skip(Player.SceneLoads.Count - 2));
            Assert.Equal(285, GvGSecondRoundResultDataHolder.Instance.SecondRoundResult.GotHolyPoint[BattleConstBase.PlayerType.Player]);
            Assert.Empty(Player.Exceptions);
        }

        /// <summary>
        /// The same finals battle of three attack turns: the first turn's end takes the server's
        /// answer as well, and the enemy's turn and the player's second follow; no result is asked.
        /// </summary>
        [Fact]
        public void AFinalsTurnBeforeTheLastGoesOnToTheEnemysTurn()
        {
            var battle = Open(Scenario("second-three"));
            StartHost.Serve(Path.GetDirectoryName(Scenario("second-three")));
            Assert.True(Player.RunUntil(() => battle.IsReadyPlayers && battle.Enemies.Any() && battle.Players.All(x => x.IsInitialized && x.IsBasePosition)
                && battle.Turn.IsPlayer.Value && !battle.Turn.IsChanging.Value && !UIRootManager.Instance.IsAttackMode, 30), "the battle did not start");

            TapAllAttacks();

            Assert.True(Player.RunUntil(() => battle.Turn.Count.Value == 2 && battle.Turn.IsPlayer.Value && !battle.Turn.IsChanging.Value, 40), "no second turn" + string.Concat(Player.Exceptions.Select(x => "\n" + x)));
            Assert.Equal(400, battle.Enemies.Single().Character.HitPoint);
            Assert.Single(Requests("/api/GvGSecondRoundBattleApi/TurnResult"));
            Assert.Empty(Requests("/api/GvGSecondRoundBattleApi/Result"));
            Assert.True(battle.Players.Single().Character.HitPoint < 1000);
            Assert.Empty(Player.Exceptions);
        }

        /// <summary>
        /// Battle 5150: the boss (1000 HP, so its limit gauge's border is 20 %: 200) takes the
        /// player's three hits of 95; the third fills the gauge, which goes to boost and empties.
        /// The turn's end sends the turn to the server, whose answer (the boss at 500 HP after the
        /// whole team's attacks, the gauge at 40 in boost) the boss takes before the enemy's turn;
        /// the player's second turn follows.
        /// </summary>
        [Fact]
        public void AFirstRoundTurnFillsTheLimitGaugeAndTakesTheServersBossState()
        {
            var battle = OpenFirstRound("first");
            var boss = battle.Enemies.Single();
            var gimmick = battle.Battle.LimitGimmick.ActivatingLimitGimmick;
            var gauge = new System.Collections.Generic.List<int>();
            gimmick.CurrentGaugeValue.Subscribe(gauge.Add);

            TapAllAttacks();

            Assert.True(Player.RunUntil(() => battle.Turn.Count.Value == 2 && battle.Turn.IsPlayer.Value && !battle.Turn.IsChanging.Value, 40), "no second turn" + string.Concat(Player.Exceptions.Select(x => "\n" + x)));
            Assert.Equal(new[] { "/api/GvGFirstRoundBattleApi/TurnResult 200" }, Requests("/api/GvGFirstRoundBattleApi/TurnResult"));
            Assert.Equal(500, boss.Character.HitPoint);
            Assert.Equal(new[] { 0, 95, 190, 200, 0, 40 }, gauge);
            Assert.Equal(BattleConstBase.LimitGimmickModeType.Boost, gimmick.CurrentMode);
            Assert.Equal(0, battle.Battle.LimitGimmick.AddTotalDamageForTurn);
            Assert.Empty(Player.Exceptions);
        }

        /// <summary>
        /// A member's all-party skill that arrives during the attack waits for the turn result and
        /// plays after it; one that arrives while it plays waits for the next playback and the turn
        /// goes on without an error (it was added to the list being played, which threw).
        /// </summary>
        [Fact]
        public void APartySkillArrivingWhileThePartySkillsPlayBreaksNoPlayback()
        {
            var battle = OpenFirstRound("first");
            var gimmick = battle.Battle.LimitGimmick.ActivatingLimitGimmick;
            var member = new GvGFirstRoundRoomUserDto { UserName = "ハル" };
            var skill = new BattleSkillMasterDto { Name = "全体", IsAllParty = true, Category = BattleConstBase.SkillCategory.状態異常, TargetType = BattleConstBase.TargetType.Enemy };

            TapAllAttacks();
            battle.Turn.AddAllPartySkillExecution(member, skill, true);
            Assert.True(Player.RunUntil(() => gimmick.CurrentGaugeValue.Value == 40, 30), "no turn result");
            battle.Turn.AddAllPartySkillExecution(member, skill, true);

            Assert.True(Player.RunUntil(() => battle.Turn.Count.Value == 2 && battle.Turn.IsPlayer.Value && !battle.Turn.IsChanging.Value, 40), "no second turn" + string.Concat(Player.Exceptions.Select(x => "\n" + x)));
            Assert.Empty(Player.Exceptions);
        }

        /// <summary>
        /// Battle 5150 whose turn the server answers as won (data-battle/first-win: the team's
        /// attacks felled the boss): the boss falls dead at 0 HP, and the battle asks its result
        /// and goes on through PreBattleScene to the first round's result scene.
        /// </summary>
        [Fact]
        public void AFirstRoundTurnThatTheServerAnswersAsWonAsksTheResult()
        {
            var battle = OpenFirstRound("first");
            var boss = battle.Enemies.Single();
            typeof(BattleDataHolder).GetProperty("IsLoadedBattleScene", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(BattleDataHolder.Instance, true);
            // The battle's bundles are loaded: the server answers the turn and the result from first-win.
            StartHost.Serve(Scenario("first-win"));

            TapAllAttacks();

            Assert.True(Player.RunUntil(() => Player.SceneLoads.Contains("GvGFirstRoundResultScene"), 40), $"no result: boss {boss.Character.HitPoint} {boss.Character.State.Value}" + string.Concat(Player.Exceptions.Select(x => "\n" + x)));
            Assert.Equal(0, boss.Character.HitPoint);
            Assert.Equal(BattleConstBase.CharacterState.死, boss.Character.State.Value);
            Assert.Equal(new[] { "/api/GvGFirstRoundBattleApi/Result 200" }, Requests("/api/GvGFirstRoundBattleApi/Result"));
            Assert.Equal(new[] { "PreBattleScene", "GvGFirstRoundResultScene" }, Player.SceneLoads.Skip(Player.SceneLoads.Count - 2));
            Assert.Equal(1500, GvGFirstRoundResultDataHolder.Instance.FirstRoundResult.AfterTotalHolyPoint);
            Assert.Empty(Player.Exceptions);
        }

        /// <summary>
        /// Member ハル (uid 1002) in the battle's room sends its turn's results while the player
        /// waits in its turn: the boss at 700 (stamp 150, newer than the battle's 100), then at 900
        /// with the older stamp 50. Both are logged at once with the damage they report against the
        /// boss's 1000 (300, 100) and the member's own log; the player's turn applies the newer
        /// after its pause and drops the older, so the boss stays at 700.
        /// </summary>
        [Fact]
        public void AMembersTurnResultsReachTheBossByTheirStamp()
        {
            var battle = OpenFirstRound("first");
            var boss = battle.Enemies.Single();
            var member = PhotonCloud.JoinRoom("5150", new ExitGames.Client.Photon.Hashtable
            {
                { "GvGFirstRoundRoomUserDto", JsonConvert.SerializeObject(new GvGFirstRoundRoomUserDto { RoomId = 5150, Uid = 1002, UserName = "ハル", LeaderCharacterId = 8 }) }
            });

            foreach (var (hitPoint, stamp) in new[] { (700, 150L), (900, 50L) })
            {
                PhotonCloud.RaiseEvent(member, 9, JsonConvert.SerializeObject(new GvGFirstRoundPhotonEventDtos.TurnResult
                {
                    PalyerTurnResult = new Dictionary<DeckPosition, int> { { DeckPosition.Position1, hitPoint } },
                    PalyerLogList = new List<string> { "攻撃" + stamp },
                    TimeStamp = stamp
                }));
            }

            Assert.True(Player.RunUntil(() => boss.Character.HitPoint == 700, 10), "not applied" + string.Concat(Player.Exceptions.Select(x => "\n" + x)));
            // The older result's turn in the queue: its slice-in (1.5 s) passes, and it is dropped.
            Player.RunUntil(() => false, 3);
            Assert.Equal(700, boss.Character.HitPoint);
            var log = UIRootManager.Instance.BattleLog.GetRaidMemberLogList();
            Assert.Equal(4, log.Count);
            Assert.EndsWith("：攻撃150", log[0]);
            Assert.Contains(">300<", log[1]);
            Assert.EndsWith("：攻撃50", log[2]);
            Assert.Contains(">100<", log[3]);
            Assert.All(log, x => Assert.Contains("ハル", x));
            Assert.Empty(Player.Exceptions);
        }
    }
}
