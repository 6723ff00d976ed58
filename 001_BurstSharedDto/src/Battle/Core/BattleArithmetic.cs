/*
 * Computes the result of one attack as an AttackResultDto. GetAttackResultModel picks the normal
 * or burst motion and works out element affinity and the combo multiplier. It then passes them to
 * CalcDamageStatus or CalcBurstDamageStatus, which return damage as a negative HP change, with -1
 * as the smallest loss. The damage-buff correction runs after that, and heart and gold drops are
 * rolled through the thread-local RandomProvider on every call. All members are static and keep no
 * state between calls, apart from the random sequence they draw from.
 */
using System;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;

namespace Burst.Shared.Dto.Battle.Core
{
    public class BattleArithmetic
    {
        /// <summary>
        /// Share of the target's defense, after its defense buff, that CalcDamageStatus subtracts
        /// from the attacker's scaled power.
        /// </summary>
        private const double AttackRate = 0.2;  // 武器攻撃割合
        /// <summary>
        /// Share of the averaged defense of all burst targets that CalcBurstDamageStatus subtracts;
        /// no defense buff is applied on that path.
        /// </summary>
        private const double BurstAttackRate = 0.2;    // 武器攻撃割合
        /// <summary>
        /// Smallest damage a hit deals, as a negative HP change. Both damage formulas and
        /// CorrectDamageBuff fall back to it when the computed loss is not positive.
        /// </summary>
        private const int MinDamageStatus = -1;
        /// <summary>
        /// Heart drop chance, out of the 0 to 100 roll in DrawDropHeartCount, used when isOverKill
        /// is false.
        /// </summary>
        private const int DropHeartRate = 20;

        /// <summary>
        /// ダメージ計算をし、結果情報モデルを取得します
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public static AttackResultDto GetAttackResultModel(BattleArithmeticParameter parameter)
        {
            // Burst attacks read hit count, ranged flag, damage effect and sound from
            // BurstAttackMotion; all other attacks read them from AttackMotion.
            AbstractAttackMotion attackMotion;
            // バースト攻撃かどうかで攻撃情報を分ける
            if (!parameter.IsBurstAttack)
            {
                attackMotion = parameter.AttackMotion;
            }
            else
            {
                attackMotion = parameter.BurstAttackMotion;
            }
            // An AttackCount of 0 is reported as a single attack in the result.
            var attackCount = (attackMotion.AttackCount == 0) ? 1 : attackMotion.AttackCount;

            // The affinity is used twice: it is added to the attack multiplier inside the damage
            // formulas, and it is returned in the result.
            var elementAfinityDamage = JudgeElementAffinityDamage(parameter.ElementType, parameter.TargetElementType);

            // For example, a ComboCount of 10 gives a factor of 1.10.
            var comboNumCorrectPercentage = GetComboNumCorrectPercentage(parameter.ComboCount,
                                                                         parameter.IsTargetShieldBreak);

            var damageStatus = 0;
            if (parameter.IsBurstAttack)
            {
                damageStatus = CalcBurstDamageStatus(parameter.AttackPower,
                                                     parameter.BurstTotalAverageDefense,
                                                     parameter.BurstTargetCount,
                                                     attackMotion.HitCount,        // バースト限定のヒット数は加味しない。
                                                     parameter.IsCritical,
                                                     parameter.IsTargetShieldBreak,
                                                     parameter.IsGuard,
                                                     elementAfinityDamage,
                                                     comboNumCorrectPercentage,
                                                     parameter.DamagePercentage,
                                                     parameter.AttackPowerBuff,
                                                     parameter.DefenseBuff);
                // The burst buff scales damage that is already negative, and rounding away from
                // zero turns -12.5 into -13. A buff of 0 leaves 0 here, which CorrectDamageBuff
                // turns into -1 unless DamageStatusBuff is also 0.
                damageStatus = (int)Math.Round(damageStatus * parameter.BurstAttackBuff, MidpointRounding.AwayFromZero);
            }
            else
            {
                damageStatus = CalcDamageStatus(parameter.AttackPower,
                                                parameter.TargetDefense,
                                                attackMotion.HitCount,
                                                parameter.IsCritical,
                                                parameter.IsTargetShieldBreak,
                                                parameter.IsGuard,
                                                elementAfinityDamage,
                                                comboNumCorrectPercentage,
                                                parameter.DamagePercentage,
                                                parameter.AttackPowerBuff,
                                                parameter.DefenseBuff);
            }

            // Applies to both kinds of attack, after the burst buff.
            damageStatus = CorrectDamageBuff(damageStatus, parameter.DamageStatusBuff);

            // The damage goes onto HitPoint as a negative EffectPoint. The shield counts as broken
            // when the target's shield already is or when ShieldBreakRate is not above zero. Heart
            // and gold drops are rolled anew on every call, even for hits that do not kill.
            var result = new AttackResultDto(parameter.DeckPosition, parameter.AttackerType, attackCount, parameter.CurrentHitCount)
            {
                EffectedStatus = BattleConstBase.StatusType.HitPoint,
                EffectPoint = damageStatus,
                TargetDeckPosition = parameter.TargetDeckPosition,
                ComboCount = parameter.ComboCount,
                ElementAffinityType = elementAfinityDamage,
                IsRanged = attackMotion.IsRanged,
                IsCritical = parameter.IsCritical,
                ShieldBreakRate = parameter.ShieldBreakRate,

                IsShieldBreak = (parameter.IsTargetShieldBreak || !(parameter.ShieldBreakRate > 0)),
                IsGuardShield = true,
                IsOverKill = parameter.IsTargetDied,
                DropHeartCount = DrawDropHeartCount(parameter.IsTargetDied),
                DropGoldCount = DrawDropGoldCount(),
                AttackFrameCount = parameter.AttackFrameCount,
                DamageEffectId = parameter.IsBurstAttack ? parameter.BurstAttackMotion.DamageEffectId : parameter.AttackMotion.DamageEffectId,
                IsBurstAttack = parameter.IsBurstAttack,
                SoundEffectId = attackMotion.SoundEffectId,
            };
            return result;
        }

        /// <summary>
        /// ハートドロップ個数を算出します。
        /// </summary>
        /// <param name="isOverKill">オーバーキルかどうかのフラグ。</param>
        /// <returns>ハートのドロップ個数。</returns>
        public static int DrawDropHeartCount(bool isOverKill)
        {

            var dropHeartCount = 0;

            // An overkill doubles the chance from 20 to 40.
            var dropRate = (isOverKill) ? 40 : DropHeartRate;

            // Next(0, 101) yields 0 through 100, so 21 of the 101 values pass at rate 20 and 41
            // pass at rate 40.
            if (RandomProvider.Random.Next(0, 101) <= dropRate)
            {
                // The upper bound is exclusive, so a drop is 1 to 4 hearts.
                dropHeartCount = RandomProvider.Random.Next(1, 5);
            }

            return dropHeartCount;
        }

        /// <summary>
        /// ドロップゴールドを算出します。
        /// </summary>
        /// <returns>ゴールドのドロップ数。</returns>
        public static int DrawDropGoldCount()
        {
            const int MinDropGold = 1;

            // Next(1, 4) returns 1, 2 or 3 gold, whatever the attack was.
            var gold = RandomProvider.Random.Next(MinDropGold, MinDropGold * 3 + 1);
            return gold;
        }

        /// <summary>
        /// 屬性一致を考慮したダメージ計算を判別する
        /// </summary>
        /// <param name="elementType">攻撃者の属性</param>
        /// <param name="targetElementType">標的の属性</param>
        /// <returns>属性一致による結果</returns>
        public static BattleConstBase.ElementAffinityType JudgeElementAffinityDamage(ElementType elementType, ElementType targetElementType)
        {
            // Elements with values up to 3 form a cycle. With attacker 1 and target 0, (1 - 0 + 3)
            // % 3 = 1, an advantage. Swapped, (0 - 1 + 3) % 3 = 2, a disadvantage. Equal values
            // give 0, which is neutral.
            if ((int)elementType <= 3 && (int)targetElementType <= 3)
            {
                // Adding 3 keeps the dividend from going negative for differences down to -3,
                // because C# % returns a negative remainder for a negative left operand.
                var result = ((elementType - targetElementType) + 3) % 3;
                switch (result)
                {
                    case 1:
                        return BattleConstBase.ElementAffinityType.有利;
                    case 2:
                        return BattleConstBase.ElementAffinityType.不利;
                    default:
                        return BattleConstBase.ElementAffinityType.普通;
                }
            }
            // Outside the cycle, 光 against 闇 and 闇 against 光 are both advantages, and any other
            // pairing is neutral.
            if (elementType == ElementType.光 && targetElementType == ElementType.闇)
            {
                return BattleConstBase.ElementAffinityType.有利;
            }
            if (elementType == ElementType.闇 && targetElementType == ElementType.光)
            {
                return BattleConstBase.ElementAffinityType.有利;
            }
            return BattleConstBase.ElementAffinityType.普通;
        }

        /// <summary>
        /// ダメージ補正倍率を考慮したダメージを算出する
        /// </summary>
        /// <param name="damageStatus">ダメージ値</param>
        /// <param name="damageStatusBuff">ダメージ補正倍率</param>
        /// <returns>補正後のダメージ値</returns>
        public static int CorrectDamageBuff(int damageStatus, double damageStatusBuff)
        {
            // A buff of exactly 0 means no correction, so the damage is returned unchanged, even
            // when it is 0.
            if (damageStatusBuff.Equals(0d))
            {
                return damageStatus;
            }
            // Damage arrives negative, so negating it gives a positive loss to scale. For example,
            // -40 with buff 1.5 becomes 60 and is returned as -60. The cast truncates toward zero,
            // so 60.9 is returned as -60.
            var correctedDamage = -damageStatus * damageStatusBuff;
            // A zero or negative product, from zero damage or a negative buff, collapses to the -1
            // minimum.
            if (correctedDamage <= 0)
            {
                return MinDamageStatus;
            }
            return (int)-correctedDamage;
        }

        /// <summary>
        /// コンボダメージ計算補正を考慮したダメージ計算を算出する
        /// </summary>
        /// <param name="comboNum">コンボ数</param>
        /// <param name="isShieldBreak">シールド崩しフラグ</param>
        /// <returns>コンボ補正が影響したダメージ補正割合</returns>
        public static double GetComboNumCorrectPercentage(int comboNum, bool isShieldBreak)
        {
            // Each combo point adds one percent: combo 25 gives 1.25 and combo 0 gives 1.0.
            var resultPercentage = (100 + comboNum) / 100D;
            return resultPercentage;
        }

        /// <summary>
        /// 属性有利不利を考慮したダメージ計算を算出する
        /// </summary>
        /// <param name="elementAffinityType">判定結果の有利不利</param>
        /// <returns>有利不利が加味されたダメージ割合</returns>
        private static double CorrectElementAffinityDamage(BattleConstBase.ElementAffinityType elementAffinityType)
        {
            // These values are added to attackBuff rather than multiplied. With attackBuff 1.0, an
            // advantage gives a 1.5 multiplier on attack power and a disadvantage gives 0.5.
            switch (elementAffinityType)
            {
                case BattleConstBase.ElementAffinityType.有利:
                    return 0.5;
                case BattleConstBase.ElementAffinityType.不利:
                    return -0.5;
                default:
                    return 0;
            }
        }


        /// <summary>
        /// ダメージ計算に、クリティカルの指標を補正する
        /// </summary>
        /// <param name="isCritical">クリティカルフラグ</param>
        /// <returns>フラグによる補正のかかったダメージ割合</returns>
        private static double CorrectCriticalDamage(bool isCritical)
        {
            return isCritical ? 1.25 : 1;
        }

        /// <summary>
        /// ダメージ計算にシールド補正指標を考慮する
        /// </summary>
        /// <param name="isGuardBreak">ガード破壊されたかどうか</param>
        /// <returns>フラグによる補正のかかったダメージ割合</returns>
        private static double CorrectShieldDamage(bool isGuardBreak)
        {
            // An intact shield halves the damage; callers pass the target's shield-break flag
            // here.
            return isGuardBreak ? 1 : 0.5;
        }

        /// <summary>
        /// ダメージ計算にガード補正を考慮する
        /// </summary>
        /// <param name="isGuard">ガード状態かどうか</param>
        /// <returns>ガード指標が付与されたダメージ割合</returns>
        private static double CorrectGuardDamage(bool isGuard)
        {
            // Guarding cuts damage to three quarters.
            return isGuard ? 0.75 : 1;
        }

        /// <summary>
        /// 補正値を考慮したダメージ計算を返す
        /// </summary>
        /// <param name="attackPower">攻撃側の攻撃力</param>
        /// <param name="defense">対象者側の防御力</param>
        /// <param name="hitCount">ヒット数</param>
        /// <param name="isCritical">クリティカルかどうかのフラグ</param>
        /// <param name="isShieldBreak">シールドがブレイクされたかどうかのフラグ</param>
        /// <param name="isGuard">対象者がガード中かどうか</param>
        /// <param name="elementAffinityType">有利不利のフラグ</param>
        /// <param name="comboCorrectPercentage">コンボカウント</param>
        /// <param name="damagePercentage">モーションダメージ倍率</param>
        /// <param name="attackBuff">攻撃補正倍率</param>
        /// <param name="defenseBuff">防御補正倍率</param>
        /// <returns></returns>
        public static int CalcDamageStatus(int attackPower, int defense, int hitCount, bool isCritical, bool isShieldBreak, bool isGuard, BattleConstBase.ElementAffinityType elementAffinityType,
                                                     double comboCorrectPercentage,
                                                     float damagePercentage,
                                                     double attackBuff,
                                                     double defenseBuff)
        {

            // Example: attack 1000 with an advantage (0.5) and attackBuff 1.0 gives 1500, and
            // defense 500 at defenseBuff 1.0 subtracts 100. Then (1400 / 2 hits) at 100% / 10 =
            // 70. An intact shield halves that to 35, combo 10 makes it 38.5, and a critical makes
            // it 48.125, so the method returns -48.
            var damage = (double)attackPower * (CorrectElementAffinityDamage(elementAffinityType) + attackBuff);
            var defDamage = (AttackRate * (double)defense) * defenseBuff;
            // Damage is split evenly across hits, scaled by the motion's percentage, then divided
            // by 10.
            var damageResult = ((damage - defDamage) / (double)hitCount) * (double)damagePercentage / 100d / 10;
            var shieldResult = damageResult * CorrectShieldDamage(isShieldBreak);
            shieldResult *= CorrectGuardDamage(isGuard);
            shieldResult *= comboCorrectPercentage;
            shieldResult *= CorrectCriticalDamage(isCritical);

            // Rounding is half away from zero, so 2.5 becomes 3. A result of 0 or below, as when
            // defense outweighs attack, gives -1 instead.
            var resultInt = (int)Math.Round(shieldResult, MidpointRounding.AwayFromZero);
            return resultInt > 0 ? -resultInt : MinDamageStatus;
        }

        /// <summary>
        /// バースト用ダメージ計算を行う
        /// </summary>
        /// <param name="attackPower"></param>
        /// <param name="totalAverageDefense"></param>
        /// <param name="targetCount"></param>
        /// <param name="hitCount"></param>
        /// <param name="isCritical"></param>
        /// <param name="isShieldBreak"></param>
        /// <param name="isGuard"></param>
        /// <param name="elementAffinityType"></param>
        /// <param name="comboCorrectPercentage"></param>
        /// <param name="damagePercentage"></param>
        /// <param name="attackBuff"></param>
        /// <param name="defenseBuff"></param>
        /// <returns></returns>
        public static int CalcBurstDamageStatus(int attackPower, int totalAverageDefense, int targetCount, int hitCount, bool isCritical, bool isShieldBreak, bool isGuard, BattleConstBase.ElementAffinityType elementAffinityType,
                                                     double comboCorrectPercentage,
                                                     float damagePercentage,
                                                     double attackBuff,
                                                     double defenseBuff)
        {

            // Example: attack 1000, neutral affinity and attackBuff 1.0 give 1000, and average
            // defense 500 subtracts 100. Then 900 at 200% = 1800, divided by 3 targets, 1 hit and
            // 10, gives 60 before the shield, guard, combo and critical factors.
            var damage = (double)attackPower * (CorrectElementAffinityDamage(elementAffinityType) + attackBuff);
            var defDamage = (double)totalAverageDefense * BurstAttackRate;
            // Unlike the single-target formula, the result is divided by the number of targets as
            // well as the number of hits.
            var damageResult = ((damage - defDamage) * (double)damagePercentage / 100d / targetCount / hitCount /10);
            var shieldResult = damageResult * CorrectShieldDamage(isShieldBreak);
            shieldResult *= CorrectGuardDamage(isGuard);
            shieldResult *= comboCorrectPercentage;
            shieldResult *= CorrectCriticalDamage(isCritical);

            var resultInt = (int)Math.Round(shieldResult, MidpointRounding.AwayFromZero);
            return resultInt > 0 ? -resultInt : MinDamageStatus;
        }
    }
}
