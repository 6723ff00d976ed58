/*
 * Checks that a burst chain's total damage is split evenly over its targets, with the results kept
 * in the targets' given order, and that no targets give an empty result.
 */
using System.Linq;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;
using Xunit;
using static Burst.Shared.Common.AppCode;

namespace Burst.Tests.Shared
{
    public class BurstChainArithmeticTests
    {
        [Fact]
        public void ChainDamage_IsSharedEquallyByTheTargets()
        {
            var targets = new[] { DeckPosition.Position3, DeckPosition.Position1, DeckPosition.Position5 };

            var results = BurstChainArithmetic.GetAttackResultModel(2, 1000, BattleConstBase.PlayerType.Player, targets);

            // 2 rolls * 15 * ln 1000 (6.9078) = 207.23 -> -207, split over 3 targets: -69 each.
            Assert.Equal(targets, results.Select(x => x.TargetDeckPosition));
            Assert.All(results, r =>
            {
                Assert.Equal(-69, r.EffectPoint);
                Assert.Equal(BattleConstBase.PlayerType.Player, r.AttackerType);
                Assert.Equal(1, r.AttackCount);
            });
        }

        [Fact]
        public void ChainDamage_NoTargetsGivesNoResults()
        {
            // With no targets there is nothing to split, so no result is produced.
            Assert.Empty(BurstChainArithmetic.GetAttackResultModel(3, 500, BattleConstBase.PlayerType.Enemy, new DeckPosition[0]));
        }
    }
}
