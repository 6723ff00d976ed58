using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using Assets.Scripts.Components.RaidSceneName.PhotonVersion;
using Assets.Scripts.Core.Battle.BattleCore.LimitGimmicks;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.Raid;
using Burst.Shared.Dto.User;
using Burst.Tests.BattleCore;
using Burst.Tests.BattleScreen;
using Burst.Tests.Start;
using Photon.StandIn;
using PhotonWrapper;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using static Burst.Shared.Common.AppCode;

namespace Burst.Tests.Raid
{
    /// <summary>
    /// The raid battle of data/battle: the player (three hits of 95, as in the battle core's
    /// battles) against a boss of 1000 HP with a limit gimmick (status decrement) whose border is
    /// 20 % of the enemies' base max HP, 200. The server answers the turn result with the boss's HP
    /// after the other members' attacks and the raid's limit gauge.
    /// </summary>
    public class RaidBattleTests : BattleCoreHost
    {
        private static readonly string Data = Path.Combine(Here(), "data", "battle");
        private string _served;

        public RaidBattleTests()
        {
            PhotonCloud.Reset();
        }

        public override void Dispose()
        {
            base.Dispose();
            PhotonCloud.Reset();
            if (_served != null) Directory.Delete(_served, true);
        }

        /// <summary>
        /// The raid's battle scene as the raid screen leads to it: the raid's Photon room created by
        /// the host, its messages held over the scene change, and the ranking holder; then the
        /// battle scene with its raid gauge (three turn dots) and order shown, the server answering
        /// the battle screen's bundles with this raid's answers and limit effects.
        /// </summary>
        private BattleManager OpenRaid()
        {
            BeginOnBattleData();
            _served = Directory.CreateTempSubdirectory("burst-raid").FullName;
            Copy(BattleScreenHost.DataRoot, _served);
            Copy(Data, _served);
            StartHost.Serve(_served);

            var photon = new GameObject("RaidBattlePhotonManager").AddComponent<RaidBattlePhotonManager>();
            var lobby = new GameObject("PhotonLobby");
            photon.Lobby = lobby.AddComponent<RaidBattlePhotonLobby>();
            Assert.True(Player.RunUntil(() => PhotonNetwork.insideLobby, 5), "no lobby");
            photon.Room = lobby.AddComponent<RaidBattlePhotonRoom>();
            photon.Events = lobby.AddComponent<RaidBattlePhotonEvents>();
            var leader = new UserEquipCharacterDto { CharacterId = 11, CharacterMasterDto = new CharacterMasterDto { Id = 11 } };
            var deck = new UserDeckDto { DeckId = 1, UserDeckDetails = new[] { new UserDeckDetailDto { DeckId = 1, DeckPositionId = DeckPosition.Position1, UserEquipCharacter = leader } } };
            photon.Room.CreateRoom(501, deck, BattleConstBase.RaidRoomSharedType.全公開, new RaidQuestMasterDto { StageId = 2, TypeId = 1, AreaId = 2 });
            Assert.True(Player.RunUntil(() => PhotonNetwork.inRoom, 5), "no room");
            PhotonNetwork.isMessageQueueRunning = false;
            new GameObject("RaidRankingData").AddComponent<RaidRankingDataHolder>().RankingMemberDtos =
                new[] { new RaidAttackPointRankingDto { JoinUid = Uid, NickName = "テスター", LeaderCharacter = leader } };

            new GameObject("Clips").AddComponent<Clips>();
            var battle = CreateBattleScene(Data);
            var ui = UIRootManager.Instance;
            ui.gameObject.AddComponent<Canvas>();
            ui.UiRaidGaugeController.LimitDotImages = Enumerable.Range(0, 3).Select(i => new GameObject("Dot" + i).AddComponent<Image>()).ToArray();
            ui.UiRaidGaugeController.gameObject.SetActive(true);
            ui.UiRaidOrderController.gameObject.SetActive(true);
            new GameObject("LimitGimmickSpawner").AddComponent<LimitGimmickSpawner>();
            return battle;
        }

        /// <summary>
        /// Runs frames until the player's turn is open: characters at their places, the turn
        /// changed, the commands enabled (a raid has no auto battle).
        /// </summary>
        private static void RunUntilRaidPlayerTurn(int turn)
        {
            var ui = UIRootManager.Instance;
            Assert.True(Player.RunUntil(() => Manager.IsReadyPlayers && Manager.Enemies.Any() && Manager.Players.All(x => x.IsInitialized && x.IsBasePosition)
                && Manager.Turn.Count.Value == turn && Manager.Turn.IsPlayer.Value && !Manager.Turn.IsChanging.Value && !ui.IsAttackMode
                && ui.CommandControllers.First().SelfButton.interactable, 60), "no player turn " + turn);
        }

        /// <summary>
        /// The three hits (95 each) fill the gauge past its border of 200 on the third: the boss
        /// goes to Boost and the gauge starts again from 0. The turn result from the server (boss
        /// at 415 after the others' 300, gauge 120 in Boost) sets the boss and the gauge; the enemy
        /// turn takes one of the four cast turns. The gauge shows the boss's HP and, in Boost,
        /// the gauge's rest (200 - 120) with one turn dot lit.
        /// </summary>
        [Fact]
        public void HitsPastTheBorderBoostTheBossAndTheTurnResultSetsHisHitPointsAndTheGauge()
        {
            var battle = OpenRaid();
            RunUntilRaidPlayerTurn(1);
            var boss = battle.Enemies.Single();
            var gimmick = battle.Battle.LimitGimmick.ActivatingLimitGimmick;
            var gauge = UIRootManager.Instance.UiRaidGaugeController;
            Assert.True(PhotonNetwork.isMessageQueueRunning);
            Assert.Equal("BattleScene", PhotonNetwork.player.GetDeserializedProperty<RaidRoomUserDto>("RaidRoomUserDto").SceneState);
            Assert.True(Player.RunUntil(() => gauge.TotalHpSliderFg.maxValue == 1000, 5), "no gauge");
            Assert.Equal(200, gauge.LimitGaugeSliderFg.maxValue);
            Assert.Equal((BattleConstBase.LimitGimmickModeType.Normal, 4), (gimmick.CurrentMode, gimmick.CurrentCastTurn.Value));

            TapAllAttacks();

            RunUntilRaidPlayerTurn(2);
            Assert.Equal(new[] { "/api/RaidBattleApi/RaidTurnResult 200" }, Requests("/api/RaidBattleApi/RaidTurnResult"));
            Assert.Equal(415, boss.Character.HitPoint);
            Assert.Equal((BattleConstBase.LimitGimmickModeType.Boost, 120, 3), (gimmick.CurrentMode, gimmick.CurrentGaugeValue.Value, gimmick.CurrentCastTurn.Value));
            Assert.Contains(UIRootManager.Instance.BattleLog.GetLogList(), x => x.Contains("「Gimmick」のMode") && x.Contains("Boost"));
            Assert.True(Player.RunUntil(() => gauge.TotalHpSliderFg.value == 415 && gauge.LimitGaugeSliderFg.value == 80, 5), "gauge not set");
            Assert.Equal("BOOST", gauge.LimitGaugeTitle.text);
            Assert.Equal(new[] { false, true, true }, gauge.LimitDotImages.Select(x => x.color == Color.black));
            Assert.Empty(Player.Exceptions);
        }

        /// <summary>
        /// Another member's all-party skill that arrives during the attack waits for the turn
        /// result and plays after it; one that arrives while it plays waits for the next playback
        /// and the turn goes on without an error (it was added to the list being played, which
        /// threw).
        /// </summary>
        [Fact]
        public void APartySkillArrivingWhileThePartySkillsPlayBreaksNoPlayback()
        {
            var battle = OpenRaid();
            RunUntilRaidPlayerTurn(1);
            var gimmick = battle.Battle.LimitGimmick.ActivatingLimitGimmick;
            var member = new RaidRoomUserDto { UserName = "メンバー" };
            var skill = new BattleSkillMasterDto { Name = "全体", IsAllParty = true, Category = BattleConstBase.SkillCategory.状態異常, TargetType = BattleConstBase.TargetType.Enemy };

            TapAllAttacks();
            battle.Turn.AddAllPartySkillExecution(member, skill, true);
            Assert.True(Player.RunUntil(() => gimmick.CurrentGaugeValue.Value == 120, 30), "no turn result");
            battle.Turn.AddAllPartySkillExecution(member, skill, true);

            RunUntilRaidPlayerTurn(2);
            Assert.Empty(Player.Exceptions);
        }

        /// <summary>
        /// The gauge and the countdown of the boss's limit gimmick, as the battle calls them: only
        /// damage to the enemy side fills the gauge, and only the own damage counts toward the
        /// turn's total sent to the server; reaching the border (200) moves the mode on (Normal,
        /// Boost, Rest, Normal), drops the rest of the damage and locks the gauge until the next
        /// countdown; the countdown stands still in Rest and never goes below 1, and the limit
        /// attack's reset of it to 4 puts out the flashing turn dots.
        /// </summary>
        [Fact]
        public void TheGaugeMovesTheModeOnAtItsBorderAndTheCountdownStopsAtOne()
        {
            var battle = OpenRaid();
            RunUntilRaidPlayerTurn(1);
            var limit = battle.Battle.LimitGimmick;
            var gimmick = limit.ActivatingLimitGimmick;
            Action countdown = () =>
            {
                battle.StartCoroutine(limit.ExecuteDecrementCastTurn());
                Player.Step();
            };

            limit.IncrementCurrentGaugeValue(150, BattleConstBase.PlayerType.Player, true);
            limit.IncrementCurrentGaugeValue(100, BattleConstBase.PlayerType.Enemy, true);
            limit.IncrementCurrentGaugeValue(50, BattleConstBase.PlayerType.Enemy, false);
            Assert.Equal((BattleConstBase.LimitGimmickModeType.Normal, 150, 100), (gimmick.CurrentMode, gimmick.CurrentGaugeValue.Value, limit.AddTotalDamageForTurn));

            limit.IncrementCurrentGaugeValue(60, BattleConstBase.PlayerType.Enemy, true);
            limit.IncrementCurrentGaugeValue(30, BattleConstBase.PlayerType.Enemy, true);
            Assert.Equal((BattleConstBase.LimitGimmickModeType.Boost, 0, 190), (gimmick.CurrentMode, gimmick.CurrentGaugeValue.Value, limit.AddTotalDamageForTurn));

            countdown();
            limit.IncrementCurrentGaugeValue(30, BattleConstBase.PlayerType.Enemy, true);
            limit.IncrementCurrentGaugeValue(170, BattleConstBase.PlayerType.Enemy, true);
            Assert.Equal((BattleConstBase.LimitGimmickModeType.Rest, 0, 3), (gimmick.CurrentMode, gimmick.CurrentGaugeValue.Value, gimmick.CurrentCastTurn.Value));

            countdown();
            Assert.Equal(3, gimmick.CurrentCastTurn.Value);
            limit.IncrementCurrentGaugeValue(250, BattleConstBase.PlayerType.Enemy, true);
            Assert.Equal((BattleConstBase.LimitGimmickModeType.Normal, 0), (gimmick.CurrentMode, gimmick.CurrentGaugeValue.Value));

            Player.ClockRate = 0;
            countdown();
            countdown();
            countdown();
            Assert.Equal(1, gimmick.CurrentCastTurn.Value);
            Assert.Equal(3, UIRootManager.Instance.BattleLog.GetLogList().Count(x => x.Contains("「Gimmick」のMode")));

            // The dots began to flash at 1 with the clock stopped; the limit attack sets the countdown
            // back to 4 in the frame in which the flash's pulse has run its time: the dots all go out
            // and the stopped flash, ending its pulse the next frame, leaves them out.
            Player.ClockRate = 1;
            Thread.Sleep(200);
            battle.StartCoroutine(ResetCastTurn(gimmick));
            Player.Step();
            Player.Step();
            Assert.Equal(new[] { true, true, true }, UIRootManager.Instance.UiRaidGaugeController.LimitDotImages.Select(x => x.color == Color.black));
            Assert.Empty(Player.Exceptions);
        }

        /// <summary>
        /// The gauge flashes in Boost and takes Rest's colour when it moves on to Rest, also when
        /// the stopped flash's pulse ends the frame after its slide into Rest.
        /// </summary>
        [Fact]
        public void TheGaugeMovingOnToRestStopsItsBoostFlashInRestsColour()
        {
            var battle = OpenRaid();
            RunUntilRaidPlayerTurn(1);
            var limit = battle.Battle.LimitGimmick;
            var gauge = UIRootManager.Instance.UiRaidGaugeController;
            limit.IncrementCurrentGaugeValue(200, BattleConstBase.PlayerType.Enemy, true);
            Assert.True(Player.RunUntil(() => gauge.LimitGaugeTitle.text == "BOOST", 5), "no Boost");
            // The clock stops as the Boost flash begins; a countdown opens the gauge for the border
            // into Rest.
            Player.ClockRate = 0;
            battle.StartCoroutine(limit.ExecuteDecrementCastTurn());
            limit.IncrementCurrentGaugeValue(200, BattleConstBase.PlayerType.Enemy, true);
            Player.Step();

            // The slide into Rest runs its time in one frame of fast game time, short of the flash's
            // pulse; the pulse has run its time in the frame in which the slide ends.
            Time.timeScale = 1000;
            Player.ClockRate = 1;
            Thread.Sleep(1);
            Player.Step();
            Time.timeScale = 1;
            Thread.Sleep(200);
            Player.Step();
            Player.Step();
            Assert.Equal("REST", gauge.LimitGaugeTitle.text);
            Assert.Equal((Color)new Color32(0, 180, 255, 255), gauge.LimitGaugeImageFg.color);
            Assert.Empty(Player.Exceptions);
        }

        /// <summary>The limit attack's reset of the countdown, made inside a frame by a battle coroutine.</summary>
        private static IEnumerator ResetCastTurn(AbstractLimitGimmick gimmick)
        {
            yield return null;
            gimmick.CurrentCastTurn.Value = 4;
        }

        /// <summary>
        /// The status decrement gimmick's limit attack takes a share of each player's max HP
        /// (1000): the limit value (10 %) in Normal, the super limit value (30 %) in Boost, the
        /// mode in which its attack is the stronger one.
        /// </summary>
        [Theory]
        [InlineData(BattleConstBase.LimitGimmickModeType.Normal, 900)]
        [InlineData(BattleConstBase.LimitGimmickModeType.Boost, 700)]
        public void TheLimitAttackOfTheStatusDecrementTakesItsModesShareOfEachPlayersHitPoints(BattleConstBase.LimitGimmickModeType mode, int hitPoint)
        {
            var battle = OpenRaid();
            RunUntilRaidPlayerTurn(1);
            var gimmick = battle.Battle.LimitGimmick.ActivatingLimitGimmick;
            var player = battle.Players.Single();
            gimmick.SetCurrentGauge(mode, 0);

            typeof(AbstractLimitGimmick).GetMethod("Fire", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(gimmick, null);
            Player.Step();

            Assert.Equal(hitPoint, player.Character.HitPoint);
            Assert.Empty(Player.Exceptions);
        }

        private static void Copy(string from, string to)
        {
            foreach (var file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                var target = Path.Combine(to, Path.GetRelativePath(from, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target, true);
            }
        }

        private static string Here([CallerFilePath] string sourceFile = null)
        {
            return Path.GetDirectoryName(sourceFile);
        }
    }
}
