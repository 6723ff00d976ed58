/*
 * Checks BattleManager against the battle in this part's CreateBattle data. Each test first starts
 * the program and its server with BeginOnBattleData. It then either builds the battle with the
 * manager disabled, to see only what construction sets up, or builds the whole scene with the
 * manager running and steps frames with Player.RunUntil until a condition holds. The tests cover
 * the battle's construction, its start to the first turn, which tapped enemies may become the
 * target, and a continue after defeat.
 */
using System.Linq;
using Burst.Shared.Dto.Battle.Const;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static Burst.Shared.Common.AppCode;

namespace Burst.Tests.BattleScreen
{
    /// <summary>
    /// BattleManager on the battle the server created: the battle built from its data holder and
    /// driven, once its resources are loaded, to the first turn.
    /// </summary>
    public class BattleManagerTests : BattleScreenHost
    {
        [Fact]
        public void TheBattleIsBuiltFromTheServersBattle()
        {
            BeginOnBattleData();

            // BuildBattle leaves the manager disabled, so these asserts see only what building the
            // battle produced, with nothing started.
            var manager = BuildBattle();

            Assert.True(manager.IsReady);
            Assert.Equal(new[] { "剣士", "弓使い" }, BattleDataHolder.Instance.Players.Select(x => x.CharacterName));
            Assert.Equal(new[] { "スライム", "スライムB" }, manager.QuestMaster.BattleMasters.Single(x => x.BattleCount == 1).Enemies.Select(x => x.CharacterName));
            Assert.Same(manager.QuestMaster, BattleDataHolder.Instance.QuestMaster);
            // The turn count starts at 1, and Players stays empty because no character is placed
            // while the manager is disabled.
            Assert.Equal(1, manager.Turn.Count.Value);
            Assert.Equal(12, manager.Combo.MaxCount);
            Assert.Equal(2, manager.ChaseAction.TotalPerfectCount);
            Assert.Empty(manager.Players);
        }

        [Fact]
        public void OnceLoadedTheBattleBringsItsCharactersInAndStarts()
        {
            BeginOnBattleData();
            var manager = CreateBattleScene();

            // The number given to RunUntil is its time limit. The assert fails if the condition is
            // still false when that limit is reached.
            Assert.True(Player.RunUntil(() => manager.IsReadyPlayers, 20), "resources not loaded");
            Assert.True(Player.RunUntil(() => manager.Players.All(x => x.CharacterMotion != null), 5), "characters not started");
            // The transition's animation ends: the players run in to their places.
            AnimationEvent(UIRootManager.Instance.TransitionController, "AnimationPassive");
            // The players reach their base positions only after the transition's animation event
            // above.
            Assert.True(Player.RunUntil(() => manager.Players.All(x => x.IsBasePosition), 10), "players not in place");

            Assert.Equal(new[] { "剣士", "弓使い" }, manager.Players.Select(x => x.Character.CharacterName));
            Assert.Equal(new[] { "スライム", "スライムB" }, manager.Enemies.Select(x => x.Character.CharacterName));
            // Once started, the battle is running, the first enemy (Position1) is the target by
            // default, and the first turn is the player's.
            Assert.Equal(BattleConstBase.BattleStatus.バトル中, manager.Battle.BattleStatus.Value);
            Assert.Equal(DeckPosition.Position1, manager.TargetDeckPosition.Value);
            Assert.True(manager.Turn.IsPlayer.Value);
        }

        /// <summary>
        /// A tapped enemy becomes the target unless it cannot be: while an enemy draws attention
        /// (注目) only it can be targeted; a hidden (ステルス) or dead enemy cannot be.
        /// </summary>
        [Theory]
        [InlineData(null, true)]
        [InlineData("attention", false)]
        [InlineData("stealth", false)]
        [InlineData("dead", false)]
        public void OnlyAnEnemyThatCanBeTargetedBecomesTheTarget(string firstOrTappedEnemy, bool accepted)
        {
            BeginOnBattleData();
            var manager = CreateBattleScene();
            // Here the test also waits for the enemies' motions, because it taps an enemy rather
            // than only reading the players.
            Assert.True(Player.RunUntil(() => manager.IsReadyPlayers && manager.Enemies.All(x => x.CharacterMotion != null), 20), "battle not ready");
            // Position1 holds the default target and Position2 holds the enemy the test taps.
            var first = manager.Enemies.Single(x => x.Character.DeckPosition == DeckPosition.Position1).Character;
            var tapped = manager.Enemies.Single(x => x.Character.DeckPosition == DeckPosition.Position2).Character;
            switch (firstOrTappedEnemy)
            {
                // Attention on the first enemy makes it the only enemy that can be targeted, so
                // the tap on Position2 is refused.
                case "attention": first.AddAbnormalState(BattleConstBase.CharacterAbnormalState.注目, BattleConstBase.PlayerType.Enemy, 3, 0, 0, 0); break;
                case "stealth": tapped.AddAbnormalState(BattleConstBase.CharacterAbnormalState.ステルス, BattleConstBase.PlayerType.Enemy, 3, 0, 0, 0); break;
                // Subtracting the enemy's whole hit points leaves it at 0, so it counts as dead.
                case "dead": tapped.AddHitPoint(-tapped.HitPoint, out _); break;
            }

            // When the tap is refused, TrySetTargetDeckPosition returns false and the target stays
            // at Position1.
            Assert.Equal(accepted, manager.TrySetTargetDeckPosition(DeckPosition.Position2));
            Assert.Equal(accepted ? DeckPosition.Position2 : DeckPosition.Position1, manager.TargetDeckPosition.Value);
        }

        [Fact]
        public void AContinueRevivesEveryPlayerAtFullHitPointsAndGoesOn()
        {
            BeginOnBattleData();
            var manager = CreateBattleScene();
            Assert.True(Player.RunUntil(() => manager.IsReadyPlayers && manager.Players.All(x => x.CharacterMotion != null), 20), "battle not ready");
            foreach (var player in manager.Players)
            {
                // Each player's hit points drop to 0.
                player.Character.AddHitPoint(-player.Character.HitPoint, out _);
                // The end of its death animation takes a dead character off the field.
                player.transform.parent.gameObject.SetActive(false);
            }
            // Together with the loop above, these two lines put the battle into the state of a
            // lost fight before the continue.
            manager.Battle.BattleStatus.Value = BattleConstBase.BattleStatus.敗北;
            manager.Battle.IsEnd.Value = true;

            // The continue runs from that lost state.
            manager.ContinueBattle();

            // ContinueBattle restores the hit points at once, in deck order. IsAlive turns true
            // only over the frames that follow, which is why the next line waits for it.
            Assert.Equal(new[] { 500, 400 }, manager.Players.Select(x => x.Character.HitPoint));
            Assert.True(Player.RunUntil(() => manager.Players.All(x => x.Character.IsAlive.Value), 5), "not revived");
            Assert.Equal(BattleConstBase.BattleStatus.バトル中, manager.Battle.BattleStatus.Value);
            // Single() with no condition means the quest here has exactly one battle master, and
            // its status is reset as well.
            Assert.Equal(BattleConstBase.BattleStatus.バトル中, manager.QuestMaster.BattleMasters.Single().BattleStatus);
            Assert.False(manager.Battle.IsEnd.Value);
        }
    }
}
