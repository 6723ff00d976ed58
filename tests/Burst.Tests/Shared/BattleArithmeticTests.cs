/*
 * Pins BattleArithmetic's formulas with worked numbers: a normal attack, a burst attack, element
 * affinity, the damage step alone, the damage buff, and the ranges of random drops. Each expected
 * value is traced in the comment beside it, so a changed coefficient shows up as a specific
 * mismatch. Damage comes back negative, as a change to hit points.
 */
using System.Linq;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;
using Xunit;
using static Burst.Shared.Common.AppCode;
using Affinity = Burst.Shared.Dto.Battle.Const.BattleConstBase.ElementAffinityType;

namespace Burst.Tests.Shared
{
    public class BattleArithmeticTests
    {
        [Fact]
        public void NormalAttack_AppliesAffinityComboCriticalAndDamageBuff()
        {
            // Water against fire is an advantage, counted in the trace as +0.5 on the attack.
            // Because the shield is broken, no shield cut applies, while the 20-hit combo and the
            // critical each multiply.
            var p = new BattleArithmeticParameter
            {
                AttackerType = BattleConstBase.PlayerType.Player,
                DeckPosition = DeckPosition.Position2,
                TargetDeckPosition = DeckPosition.Position4,
                ElementType = ElementType.水,
                TargetElementType = ElementType.火,
                AttackMotion = new AttackMotionBase { AttackCount = 0, HitCount = 2, DamageEffectId = 7, SoundEffectId = 8 },
                AttackPower = 1000, AttackPowerBuff = 1.0,
                TargetDefense = 500, DefenseBuff = 1.0,
                DamagePercentage = 100,
                IsTargetShieldBreak = true,
                ComboCount = 20,
                IsCritical = true,
                DamageStatusBuff = 1.5,
            };

            var r = BattleArithmetic.GetAttackResultModel(p);

            // 1000*(1+0.5) - 500*0.2 = 1400; /2 hits *100% /10 = 70; *1.2 combo = 84; *1.25 = 105;
            // damage buff 1.5 gives 157.5, cut toward zero: -157.
            Assert.Equal(-157, r.EffectPoint);
            Assert.Equal(Affinity.有利, r.ElementAffinityType);
            Assert.Equal(BattleConstBase.StatusType.HitPoint, r.EffectedStatus);
            // An AttackCount of 0 in the motion still yields one attack in the result.
            Assert.Equal(1, r.AttackCount);
            Assert.Equal(DeckPosition.Position2, r.DeckPosition);
            Assert.Equal(DeckPosition.Position4, r.TargetDeckPosition);
            Assert.Equal(7, r.DamageEffectId);
            Assert.Equal(8, r.SoundEffectId);
            Assert.False(r.IsBurstAttack);
        }

        [Fact]
        public void BurstAttack_SplitsOverTargetsAndHitsThenAppliesBurstBuff()
        {
            // The same element on both sides leaves affinity neutral. The shield is left intact
            // and the target guards, so both cuts apply.
            var p = new BattleArithmeticParameter
            {
                IsBurstAttack = true,
                ElementType = ElementType.火,
                TargetElementType = ElementType.火,
                BurstAttackMotion = new BurstAttackMotionBase { AttackCount = 3, HitCount = 2, DamageEffectId = 9 },
                AttackPower = 2000, AttackPowerBuff = 1.0,
                BurstTotalAverageDefense = 1000, BurstTargetCount = 3,
                TargetDefense = 99999, DefenseBuff = 5.0,   // not read by the burst formula
                DamagePercentage = 100,
                IsGuard = true,
                BurstAttackBuff = 1.5,
            };

            var r = BattleArithmetic.GetAttackResultModel(p);

            // (2000 - 1000*0.2) /3 targets /2 hits /10 = 30; intact shield 0.5 -> 15; guard 0.75 -> 11.25
            // rounds to 11; burst buff 1.5 -> -16.5, half away from zero: -17.
            Assert.Equal(-17, r.EffectPoint);
            // The burst keeps the motion's attack count of 3.
            Assert.Equal(3, r.AttackCount);
            Assert.Equal(9, r.DamageEffectId);
            Assert.True(r.IsBurstAttack);
        }

        [Theory]
        [InlineData(ElementType.火, ElementType.木, Affinity.有利)]   // wraps round the cycle
        [InlineData(ElementType.火, ElementType.水, Affinity.不利)]
        [InlineData(ElementType.木, ElementType.木, Affinity.普通)]
        [InlineData(ElementType.光, ElementType.闇, Affinity.有利)]
        [InlineData(ElementType.闇, ElementType.光, Affinity.有利)]
        [InlineData(ElementType.光, ElementType.火, Affinity.普通)]
        public void ElementAffinity(ElementType attacker, ElementType target, Affinity expected)
        {
            Assert.Equal(expected, BattleArithmetic.JudgeElementAffinityDamage(attacker, target));
        }

        [Theory]
        // disadvantage halves the attack, defense buff doubles the defense part:
        // 1000*0.5 - 500*0.2*2 = 300; /2 hits *140% /10 = 21
        [InlineData(1000, 500, 2, Affinity.不利, 140f, 2.0, true, false, -21)]
        // intact shield and guard: 100 *0.5 *0.75 = 37.5, half rounds away from zero
        [InlineData(1000, 0, 1, Affinity.普通, 100f, 1.0, false, true, -38)]
        // defense above attack leaves the minimum hit
        [InlineData(100, 1000, 1, Affinity.普通, 100f, 1.0, true, false, -1)]
        public void DamageStatus(int attack, int defense, int hits, Affinity affinity, float percentage, double defenseBuff,
                                 bool shieldBroken, bool guard, int expected)
        {
            Assert.Equal(expected, BattleArithmetic.CalcDamageStatus(attack, defense, hits, false, shieldBroken, guard, affinity,
                                                                    1.0, percentage, 1.0, defenseBuff));
        }

        [Theory]
        [InlineData(-100, 0.0, -100)]   // 0 means no buff
        [InlineData(0, 2.0, -1)]        // nothing left: minimum hit
        public void DamageBuff(int damage, double buff, int expected)
        {
            Assert.Equal(expected, BattleArithmetic.CorrectDamageBuff(damage, buff));
        }

        [Fact]
        public void Drops_StayInTheirRanges()
        {
            // With 300 and 600 draws, every value in range is very likely to appear, so the sorted
            // distinct set should equal the full range. A rare unlucky run could still fail the
            // test.
            var gold = Enumerable.Range(0, 300).Select(_ => BattleArithmetic.DrawDropGoldCount()).Distinct().OrderBy(x => x);
            var hearts = Enumerable.Range(0, 600).Select(_ => BattleArithmetic.DrawDropHeartCount(true)).Distinct().OrderBy(x => x);
            Assert.Equal(new[] { 1, 2, 3 }, gold);
            Assert.Equal(new[] { 0, 1, 2, 3, 4 }, hearts);
        }
    }
}
