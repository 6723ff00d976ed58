using System.Linq;
using Burst.Shared.Dto.Battle.Const;
using UnityEngine.StandIn;
using Xunit;
using static Burst.Shared.Common.AppCode;

namespace Burst.Tests.BattleCore
{
    /// <summary>
    /// A single-player battle from its quest data (data/&lt;scenario&gt;): one
    /// player (attack 2000, three one-hit motions at 100 %) against the enemies of each wave
    /// (defense 500, shield that a hit without a critical never breaks). A hit does
    /// ((2000 - 0.2 x 500) / 1) x 100 / 100 / 10 = 190, halved by the shield: 95.
    /// </summary>
    public class BattleCoreTests : BattleCoreHost
    {
        /// <summary>
        /// While the battle's resources load it has no characters yet: no side is judged defeated
        /// (the turn judged the empty sides a loss and the lose cut-in retired the quest).
        /// </summary>
        [Fact]
        public void NothingIsJudgedBeforeTheBattlesCharactersAreMade()
        {
            var battle = Open("one-wave");
            var ended = false;

            Assert.True(Player.RunUntil(() => (ended |= battle.Battle.IsEnd.Value) || battle.IsReadyPlayers, 20), "not loaded");

            Assert.False(ended);
            RunUntilPlayerTurn();
            Assert.Empty(Requests("/api/QuestApi/UseApOrTicket"));
        }

        /// <summary>
        /// Wave 1: an enemy of 250 HP. The player's three hits (95 each) defeat it on the third;
        /// the battle is won and its result goes to the server, which leads to the result scene.
        /// </summary>
        [Fact]
        public void ThreeHitsDefeatTheEnemyAndTheWonBattleSendsItsResult()
        {
            Open("one-wave");
            RunUntilPlayerTurn();
            var battle = Manager;
            var player = battle.Players.Single();
            var enemy = battle.Enemies.Single();
            Assert.Equal(250, enemy.Character.HitPoint);

            TapAllAttacks();

            Assert.True(Player.RunUntil(() => Player.SceneLoads.Contains("PreBattleScene"), 30), "no result");
            Assert.Equal(0, enemy.Character.HitPoint);
            Assert.True(enemy.IsCompletedDead);
            Assert.Equal(BattleConstBase.BattleStatus.勝利, battle.Battle.BattleStatus.Value);
            // The lethal hit counts in full: 3 x 95.
            Assert.Equal(285, player.Character.TotalAddDamagePoint);
            Assert.Equal(1, battle.Turn.Count.Value);
            // Hit bonuses round(ln n / 3, 1) for n = 1..3 (0 + 0.2 + 0.4) and the kill bonus 15.
            Assert.Equal(15.6f, battle.BurstAttackState.BurstGauge.BurstPoint.Value, 3);
            var log = string.Join("\n", UIRootManager.Instance.BattleLog.GetLogList());
            Assert.Equal(3, log.Split('\n').Count(x => x.Contains("のダメージを与えた！") && x.Contains(">95<")));
            Assert.Equal(new[] { "/api/QuestApi/QuestResult 200" }, Requests("/api/QuestApi/QuestResult"));
            Assert.Empty(Player.Exceptions);
        }

        /// <summary>
        /// Wave 1 enemy of 1000 HP with attack 1500 and one one-hit motion: the player's three hits
        /// leave it standing, so the turn passes to the enemy, whose hit on the player (defense
        /// 250, no shield break) does ((1500 - 50) / 1) x 100 / 100 / 10 = 145, halved: 73 (72.5
        /// rounded away from zero). The player's second turn then opens as turn 2.
        /// </summary>
        [Fact]
        public void AnEnemyLeftStandingAttacksInItsTurnAndTheNextTurnIsTheSecond()
        {
            Open("strong-enemy");
            RunUntilPlayerTurn();
            var battle = Manager;
            var player = battle.Players.Single();
            var enemy = battle.Enemies.Single();
            var playerHitPoint = player.Character.HitPoint;

            TapAllAttacks();

            Assert.True(Player.RunUntil(() => battle.Turn.Count.Value == 2 && battle.Turn.IsPlayer.Value && !battle.Turn.IsChanging.Value, 40), "no second turn");
            Assert.Equal(1000 - 3 * 95, enemy.Character.HitPoint);
            Assert.Equal(playerHitPoint - 73, player.Character.HitPoint);
            Assert.Equal(3, player.Attack.RestCount.Value);
            var log = UIRootManager.Instance.BattleLog.GetLogList();
            Assert.Contains(log, x => x.Contains("敵のターン"));
            Assert.Contains(log, x => x.Contains("【TURN 2】"));
            Assert.Empty(Player.Exceptions);
        }

        /// <summary>
        /// Enemies of 150 and 1000 HP, the first targeted: the first two taps are predicted to
        /// leave it at 55 and then -40, so the third tap is turned to the other enemy. The first
        /// falls to its two hits and the other takes one (95).
        /// </summary>
        [Fact]
        public void ATapOnAnEnemyPredictedDefeatedGoesToTheNextEnemy()
        {
            Open("two-enemies");
            RunUntilPlayerTurn();
            var battle = Manager;
            var first = battle.Enemies.Single(x => x.Character.DeckPosition == DeckPosition.Position1);
            var second = battle.Enemies.Single(x => x.Character.DeckPosition == DeckPosition.Position2);
            Assert.Equal(first.Character.DeckPosition, battle.TargetDeckPosition.Value);

            TapAllAttacks();

            Assert.Equal(new[] { 55, -40 }, first.PredictRestHitPoints.Select(x => x.RestHitPoint));
            Assert.Equal(new[] { 905 }, second.PredictRestHitPoints.Select(x => x.RestHitPoint));
            Assert.True(Player.RunUntil(() => first.IsCompletedDead && second.Character.HitPoint == 905 && battle.Players.Single().IsAttackEnd, 30), "attacks not done");
            Assert.Empty(first.PredictRestHitPoints);
            Assert.Empty(second.ReserveTargetList);
            Assert.Empty(Player.Exceptions);
        }

        /// <summary>
        /// Two waves of one 100-HP enemy each: the second wave's enemy comes once the first is
        /// defeated and its win cut-in ends; defeating it wins the quest.
        /// </summary>
        [Fact]
        public void TheSecondWaveFollowsTheFirstAndItsDefeatWinsTheQuest()
        {
            Open("two-waves");
            RunUntilPlayerTurn();
            var battle = Manager;
            var first = battle.Enemies.Single();

            TapAllAttacks();

            Assert.True(Player.RunUntil(() => battle.Battle.CurrentBattleCount == 2 && battle.Enemies.Single() != first
                && !battle.Battle.IsPreparingNextBattle.Value, 40), "no second wave");
            Assert.Equal(2, battle.Battle.Count.Value);
            Assert.Equal(BattleConstBase.BattleStatus.勝利, battle.QuestMaster.BattleMasters.Single(x => x.BattleCount == 1).BattleStatus);
            Assert.Equal("Enemy2", battle.Enemies.Single().Character.CharacterName);

            RunUntilPlayerTurn();
            TapAllAttacks();

            Assert.True(Player.RunUntil(() => Player.SceneLoads.Contains("PreBattleScene"), 30), "no result");
            Assert.Contains(UIRootManager.Instance.BattleLog.GetLogList(), x => x.Contains("Battle 2"));
            Assert.Empty(Player.Exceptions);
        }

        /// <summary>
        /// A player poisoned by the enemy for two turns at 10 % of its 1000 max HP, as an enemy
        /// skill gives it: at the start of the player's next turn, after the enemy's hit (73),
        /// the poison takes 100 and one of its two turns.
        /// </summary>
        [Fact]
        public void PoisonTakesItsShareAtThePlayersTurnStart()
        {
            Open("strong-enemy");
            RunUntilPlayerTurn();
            var battle = Manager;
            var player = battle.Players.Single();
            var hitPoint = player.Character.HitPoint;
            player.Character.AddAbnormalState(BattleConstBase.CharacterAbnormalState.毒, BattleConstBase.PlayerType.Enemy, 2, 10, 0, 0);

            TapAllAttacks();

            Assert.True(Player.RunUntil(() => battle.Turn.Count.Value == 2 && !battle.Turn.IsChanging.Value, 40), "no second turn");
            Assert.Equal(hitPoint - 73 - 100, player.Character.HitPoint);
            Assert.Equal(1, player.Character.GetAbnormalState(BattleConstBase.CharacterAbnormalState.毒).Value.EffectTurn);
            Assert.Contains(UIRootManager.Instance.BattleLog.GetLogList(), x => x.Contains("毒の効果で") && x.Contains(">100<"));
            Assert.Empty(Player.Exceptions);
        }

        /// <summary>
        /// A player with two attack ups of 30 % (for three of its turns) and then an enemy's attack
        /// down of 20 % (three enemy turns), which cancels one up. Each keeps its own direction as
        /// the turns pass (1 + 0.3 - 0.2), and the up is held once: a second down cancels it
        /// (the turn change turned the down into an up, or the up's re-adding took the down or
        /// doubled the up). The skill attack's up and down do the same (its down took another down
        /// and left the up).
        /// </summary>
        [Fact]
        public void AnAttackUpAndDownEachLastThroughTheTurnsAndAFreshDownCancelsTheUp()
        {
            Open("strong-enemy");
            RunUntilPlayerTurn();
            var battle = Manager;
            var player = battle.Players.Single().Character;
            player.AddAttackPowerBuff(BattleConstBase.PlayerType.Player, 30, 3, 0, 0);
            player.AddAttackPowerBuff(BattleConstBase.PlayerType.Player, 30, 3, 0, 0);
            player.AddAttackPowerBuff(BattleConstBase.PlayerType.Enemy, -20, 3, 0, 0);
            player.AddSkillAttackBuff(BattleConstBase.PlayerType.Player, 30, 3, 0, 0);
            player.AddSkillAttackBuff(BattleConstBase.PlayerType.Player, 30, 3, 0, 0);
            player.AddSkillAttackBuff(BattleConstBase.PlayerType.Enemy, -20, 3, 0, 0);

            TapAllAttacks();

            Assert.True(Player.RunUntil(() => battle.Turn.Count.Value == 2 && !battle.Turn.IsChanging.Value, 40), "no second turn");
            Assert.True(player.HasAbnormalState(BattleConstBase.CharacterAbnormalState.攻撃Up));
            Assert.True(player.HasAbnormalState(BattleConstBase.CharacterAbnormalState.攻撃Down));
            Assert.Equal(1.1, player.AttackPowerBuff, 6);
            player.AddAttackPowerBuff(BattleConstBase.PlayerType.Enemy, -20, 3, 0, 0);
            Assert.False(player.HasAbnormalState(BattleConstBase.CharacterAbnormalState.攻撃Up));
            Assert.True(player.HasAbnormalState(BattleConstBase.CharacterAbnormalState.攻撃スキルUp));
            Assert.True(player.HasAbnormalState(BattleConstBase.CharacterAbnormalState.攻撃スキルDown));
            Assert.Equal(1.1, player.SkillAttackBuff, 6);
            player.AddSkillAttackBuff(BattleConstBase.PlayerType.Enemy, -20, 3, 0, 0);
            Assert.False(player.HasAbnormalState(BattleConstBase.CharacterAbnormalState.攻撃スキルUp));
            Assert.Empty(Player.Exceptions);
        }

        /// <summary>
        /// A player of 50 HP (its most, so the hearts its hits drop cannot heal it) against an
        /// enemy it cannot defeat: the enemy's hit (73) defeats it,
        /// the battle is lost, and as the quest allows no continue the player is taken home.
        /// </summary>
        [Fact]
        public void APlayerDefeatedLosesTheBattleAndGoesHome()
        {
            Open("lost");
            RunUntilPlayerTurn();
            var battle = Manager;
            var player = battle.Players.Single();

            TapAllAttacks();

            Assert.True(Player.RunUntil(() => Player.SceneLoads.Contains("HomeScene"), 40), "not home");
            Assert.Equal(0, player.Character.HitPoint);
            Assert.True(player.IsCompletedDead);
            Assert.Equal(BattleConstBase.BattleStatus.敗北, battle.Battle.BattleStatus.Value);
            Assert.Equal(new[] { "/api/QuestApi/UseApOrTicket 200" }, Requests("/api/QuestApi/UseApOrTicket"));
            Assert.Empty(Player.Exceptions);
        }

        /// <summary>
        /// A full burst gauge shows the burst alert, whose 5 s window counts down; the gauge filled
        /// again starts the window anew (the countdown it replaced turned the new one off); with no
        /// burst entered by then the burst attack is cancelled and the alert closes.
        /// </summary>
        [Fact]
        public void AFullGaugeOpensTheBurstWindowWhichCancelsTheBurstUnused()
        {
            var battle = Open("strong-enemy");
            RunUntilPlayerTurn();
            var alert = UIRootManager.Instance.UiBurstAlert;

            battle.BurstAttackState.BurstGauge.SetBurstPoint(100);

            Assert.True(battle.BurstAttackState.IsCheckingCancel);
            Assert.True(alert.BurstAlertArea.activeSelf);
            Assert.True(Player.RunUntil(() => alert.CancelTime.text == "3", 5), "no countdown");
            battle.BurstAttackState.BurstGauge.SetBurstPoint(0);
            battle.BurstAttackState.BurstGauge.SetBurstPoint(100);
            Assert.True(Player.RunUntil(() => alert.CancelTime.text == "4", 5), "no new countdown");
            Assert.True(battle.BurstAttackState.IsCheckingCancel);
            Assert.True(Player.RunUntil(() => battle.BurstAttackState.IsCancelBurstAttack.Value, 5), "not cancelled");
            Assert.False(battle.BurstAttackState.IsCheckingCancel);
            Assert.False(alert.SelfAnimator.GetBool("IsBurst"));
            Assert.Empty(Player.Exceptions);
        }
    }
}
