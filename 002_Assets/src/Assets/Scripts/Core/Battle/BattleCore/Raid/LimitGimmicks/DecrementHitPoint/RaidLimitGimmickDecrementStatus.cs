/*
 * Raid limit gimmick that, when it fires with the HitPoint effect type, takes a percentage of max
 * HP from every living player and plays the damage motions. Calculate builds an AttackResultDto
 * for each target with fixed flags, lets a perfect-defense state rewrite it, and attaches a
 * callback that plays the death or knock-back motion once the damage lands. Its Boost-mode attack
 * hook matches the abnormal-state gimmick: the boss gains defense on player turns and attack on
 * enemy turns.
 */
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Battle.BattleCore.LimitGimmicks;
using Burst.Shared.Dto.Battle.Core;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Raid;
using UnityEngine;

namespace Assets.Scripts.Core.Battle.BattleCore.Raid.LimitGimmicks.DecrementHitPoint
{
    // リミットギミック ステータス低下
    public class RaidLimitGimmickDecrementStatus : AbstractLimitGimmick
    {
        public RaidLimitGimmickDecrementStatus(RaidLimitGimmickMasterDto limitGimmickMaster, AbstractCharacterController bossConroller, BattleConstBase.LimitGimmickModeType currentMode, int currentGaugeValue, int currentCastTurn) :
            base(limitGimmickMaster, bossConroller, currentMode, currentGaugeValue, currentCastTurn)
        {
            // Only Boost mode changes the parameter. The boss is found by deck position: as the
            // target on player turns, as the attacker otherwise.
            AttackCalculateAction = parameter => {
                if (CurrentMode != BattleConstBase.LimitGimmickModeType.Boost)
                {
                    return;
                }

                if (BattleManager.Turn.IsPlayer.Value)
                {
                    if (parameter.TargetDeckPosition == BossController.Character.DeckPosition)
                    {
                        parameter.DefenseBuff += BoostBuff;
                    }
                }
                else
                {
                    if (parameter.DeckPosition == BossController.Character.DeckPosition)
                    {
                        parameter.AttackPowerBuff += BoostBuff;
                    }
                }
            };
        }

        public override Vector3 LimitAttackEffectPosition
        {
            // The effect plays at player-side Position5, since the players are the ones hit.
            get { return BattleConst.PlayerSidePositions[Burst.Shared.Common.AppCode.DeckPosition.Position5]; }
        }

        protected override void Fire()
        {
            switch (LimitGimmickMaster.GimmickEffectType)
            {
                // プレイヤー全体最大HPのX%低下
                case BattleConstBase.RaidLimitGimmickEffectType.HitPoint:
                    // Living players are copied into an array first, so the set being hit stays
                    // fixed even if a target dies during the loop.
                    var players = BattleManager.Players.Where(x => x.Character.IsAlive.Value).ToArray();
                    foreach (var target in players)
                    {
                        var parameter = Calculate(target);
                        // In Rest mode Calculate returns null, and that null goes to Damage.
                        target.CharacterMotion.Damage(parameter, BattleConstBase.CharacterAttackType.通常攻撃);
                        // DamageLongBackward plays for every target after Damage, whatever the
                        // result was.
                        target.CharacterMotion.DamageLongBackward();
                    }
                    break;
            }
        }

        public sealed override System.Action<BattleArithmeticParameter> AttackCalculateAction { get; protected set; }

        /// <summary>
        /// Returns null only in Rest mode; other modes use the normal effect value, or the super
        /// one in Boost.
        /// </summary>
        private AttackResultDto Calculate(AbstractCharacterController target)
        {
            // 覚醒以下だったら計算自体をしない。
            if (CurrentMode == BattleConstBase.LimitGimmickModeType.Rest)
            {
                return null;
            }

            var effectValue = CurrentMode != BattleConstBase.LimitGimmickModeType.Boost ? LimitGimmickMaster.LimitAttackEffectValue : LimitGimmickMaster.SuperLimitAttackEffectValue;
            // The value is negative so that EffectPoint lowers HP. Example: max HP 2000 with an
            // effect value of 15 gives -30000 / 100 = -300.
            var value = (-target.Character.MaxHitPoint.Get()) * effectValue / 100;
            var attackResult = new AttackResultDto(BossController.Character.DeckPosition, BattleConstBase.PlayerType.Player, 1, 1)
            {
                IsBurstAttack = false,
                IsCritical = false,
                IsGuardShield = false,
                IsMiss = false,
                IsOverKill = false,
                IsRanged = false,
                IsShieldBreak = false,
                EffectedStatus = BattleConstBase.StatusType.HitPoint,
                EffectPoint = value,
                TargetDeckPosition = target.Character.DeckPosition,
                ShieldBreakRate = target.Character.ShieldBreakRate,
                ElementAffinityType = BattleConstBase.ElementAffinityType.普通,
                AttackFrameCount = Time.frameCount
            };

            // Perfect defense may return a different result object; the flags below are cleared on
            // whichever object comes back.
            if (target.Character.HasAbnormalState(BattleConstBase.CharacterAbnormalState.絶対防御))
            {
                attackResult = target.Character.ExecutePerfectDefense(attackResult, target);
            }

            // Cleared again after perfect defense, so this damage never shows as guard, overkill,
            // critical or shield break.
            attackResult.IsGuardShield = false;
            attackResult.IsOverKill = false;
            attackResult.IsCritical = false;
            attackResult.IsShieldBreak = false;
            // Runs once the damage is applied. A kill plays Died with the boss as source, using
            // リミットアタック, or リミットアタックmax in Boost; a survivor plays DamageBackward.
            attackResult.AddDamageAction(isDied =>
            {
                if (isDied)
                {
                    var defeatType = CurrentMode != BattleConstBase.LimitGimmickModeType.Boost ? BattleConstBase.CharacterAttackType.リミットアタック : BattleConstBase.CharacterAttackType.リミットアタックmax;
                    target.CharacterMotion.Died(BossController, defeatType, true);
                }
                else
                {
                    target.CharacterMotion.DamageBackward();
                }
            });

            return attackResult;
        }
    }
}
