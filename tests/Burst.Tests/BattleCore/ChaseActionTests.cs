using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static Burst.Shared.Common.AppCode;
using static Burst.Shared.Dto.Battle.Const.BattleConstBase;

namespace Burst.Tests.BattleCore
{
    /// <summary>
    /// Chase actions in the battle of data/chase: two players (attack 2000, three one-hit
    /// motions) against one enemy of 5000 HP and defense 500, whose unbroken shield halves every
    /// hit: (2000 - 0.2 × 500) / 10 / 2 = 95 a hit.
    /// </summary>
    public class ChaseActionTests : BattleCoreHost
    {
        public override void Dispose()
        {
            // The seed set below stays with the random stand-in: later tests draw unseeded again.
            Random.InitState(System.Environment.TickCount);
            base.Dispose();
        }

        /// <summary>
        /// The player turn's chase roll (seed 35: its first draw is 2, within the 20 %) marks the
        /// enemy; a critical hit on it (both players' hits inside each other's widened critical
        /// window) wins the chance, and once all stand idle the chase view opens with both
        /// players. A Great tap on each icon makes both chase with +0.50 attack:
        /// (2000 × 1.5 - 100) / 10 / 2 = 145 a hit, and counts a perfect chase.
        /// </summary>
        [Fact]
        public void TwoGreatTapsChaseTheMarkedEnemyWithTheAttackBuff()
        {
            var battle = Open("chase");
            // The damage number's prefab holds its five sprites, as the scene's prefab does.
            DamagePointSpawner.Instance.DamagePointEachPrefab.AddComponent<DamagePointEachController>().DamageSprites =
                Enumerable.Range(0, 5).Select(i => new Sprite()).ToArray();
            // The chase view's five icons, one a deck position, as the scene holds them.
            var view = UIRootManager.Instance.UiChaseViewController;
            for (var i = 0; i < view.CharaIconControllers.Length; i++)
            {
                var icon = new GameObject("ChaseIcon" + (i + 1));
                icon.SetActive(false);
                view.CharaIconControllers[i] = icon.AddComponent<UIChaseCharaIconController>();
                view.CharaIconControllers[i].DeckPosition = (DeckPosition)(i + 1);
            }
            RunUntilPlayerTurn();
            view.CharaIconControllers.ToList().ForEach(x => x.gameObject.SetActive(true));

            // The first player turn has no roll: a round is played, and the next player turn rolls.
            TapAllAttacks();
            Assert.True(Player.RunUntil(() => battle.Turn.IsChanging.Value && !battle.Turn.IsPlayer.Value, 30));
            Random.InitState(35);
            Assert.True(Player.RunUntil(() => battle.Turn.IsPlayer.Value && !battle.Turn.IsChanging.Value, 30));
            Assert.True(battle.ChaseAction.IsChanceChaseAction);
            Assert.Same(battle.Enemies.Single(), battle.ChaseAction.TargetCharacterController);

            foreach (var player in battle.Players)
            {
                player.Character.AddAbnormalState(CharacterAbnormalState.クリティカルUp, PlayerType.Player, 1, 60, 0, 0);
            }
            TapAllAttacks();
            Assert.True(Player.RunUntil(() => battle.ChaseAction.IsExecuting, 30));
            Assert.Equal(1, battle.ChaseAction.ExecutionCount);
            Assert.Equal(2, view.ChaseCharaCount);

            var hitPoint = battle.Enemies.Single().Character.HitPoint;
            view.AnimationChaseActionStart();
            foreach (var icon in view.CharaIconControllers)
            {
                // The scope passing over each icon's judge position when the player taps.
                view.ScopeTransform.localPosition = new Vector3(icon.JudgePosition, 0);
                view.OnClickJudge();
            }
            Assert.True(view.PerfectJudge);
            view.AnimationChaseViewClose();
            Assert.True(Player.RunUntil(() => !battle.ChaseAction.IsExecuting, 30));

            Assert.Equal(hitPoint - 2 * 145, battle.Enemies.Single().Character.HitPoint);
            Assert.Equal(1, battle.ChaseAction.TotalPerfectCount);
            Assert.Empty(Player.Exceptions);
        }
    }
}
