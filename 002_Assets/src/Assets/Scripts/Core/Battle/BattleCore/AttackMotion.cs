/*
 * Builds a battle-time attack motion from motion data and resolves one hit of it against each
 * target. Fire walks the motion's target list in order. For each target it decides whether the hit
 * is critical and updates or reads the target's shield break rate. It then fills a
 * BattleArithmeticParameter and passes it through the chase-action, aura, limit and stage gimmick
 * steps before BattleArithmetic turns it into an AttackResultDto, to which a passive skill may add
 * an abnormal state on a critical. Results come back in the same order as TargetCharacters, which
 * must be assigned before Fire is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Core;
using UnityEngine;

namespace Assets.Scripts.Core.Battle.BattleCore
{
    /// <summary>
    /// バトル中の攻撃モーション
    /// </summary>
    public class AttackMotion : AttackMotionBase
    {
        /// <summary>
        /// 攻撃モーション情報からの生成（AttackMotionの情報からは作れないので）
        /// </summary>
        /// <param name="baseClass"></param>
        public AttackMotion(AbstractAttackMotion baseClass)
        {
            // Copies the source motion's settings one by one. Neither constructor sets
            // TargetCharacters, so it stays null until a caller assigns it, and Fire reads its
            // Length.
            Id = baseClass.Id;
            AttackCount = baseClass.AttackCount;
            HitCount = baseClass.HitCount;
            DamagePercentage = baseClass.DamagePercentage;
            ShotSpeed = baseClass.ShotSpeed;
            ShotEffectId = baseClass.ShotEffectId;
            DamageEffectId = baseClass.DamageEffectId;
            IsAllTarget = baseClass.IsAllTarget;
            IsRanged = baseClass.IsRanged;
            GuardBreakAddonRate = baseClass.GuardBreakAddonRate;
            MotionTime = baseClass.MotionTime;
            SoundEffectId = baseClass.SoundEffectId;
        }

        /// <summary>
        /// 攻撃モーション情報からの生成（AttackMotionの情報からは作れないので）
        /// </summary>
        /// <param name="attackMotion"></param>
        /// <param name="hitCount"></param>
        public AttackMotion(AbstractAttackMotion attackMotion, int hitCount)
        {
            Id = attackMotion.Id;
            AttackCount = attackMotion.AttackCount;
            // The only difference from the other constructor: the hit count comes from the
            // argument instead of the source motion.
            HitCount = hitCount;
            DamagePercentage = attackMotion.DamagePercentage;
            ShotSpeed = attackMotion.ShotSpeed;
            ShotEffectId = attackMotion.ShotEffectId;
            DamageEffectId = attackMotion.DamageEffectId;
            IsAllTarget = attackMotion.IsAllTarget;
            IsRanged = attackMotion.IsRanged;
            GuardBreakAddonRate = attackMotion.GuardBreakAddonRate;
            MotionTime = attackMotion.MotionTime;
            SoundEffectId = attackMotion.SoundEffectId;
        }

        /// <summary>
        /// 攻撃対象キャラクターコントローラ
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public AbstractCharacterController[] TargetCharacters { get; set; }

        /// <summary>
        /// Targets, damage percentage and the motion placed in each parameter are all read from the
        /// attackMotion argument, not from this instance. currentHitCount feeds both the shield
        /// decrement and the damage calculation. isChaseAction turns off criticals and routes the
        /// parameter through the chase-attack calculation. An empty target list yields an empty
        /// array.
        /// </summary>
        public AttackResultDto[] Fire(AbstractCharacterController attackCharacter, AttackMotion attackMotion,
        int currentHitCount, bool isChaseAction = false)
        {
            var battleManager = Assets.Scripts.Components.Common.SingletonMonoBehaviour<BattleManager>.Instance;

            //攻撃した時のフレームカウント
            var attackFrameCount = Time.frameCount;

            // These are the controllers whose recent attacks can make this hit critical; the
            // attacker's own deck position is filtered out below.
            var players = battleManager.GetAttackCharacterControllers();
            var criticalHitDictionary = new Dictionary<DeckPosition, bool>();
            var attackResults = new List<AttackResultDto>();


            for (int i = 0; i < attackMotion.TargetCharacters.Length; i++)
            {
                var index = i;
                bool criticalHit;
                // A passive skill that asks to judge criticals decides alone, and the
                // timing-window check is skipped.
                if (attackCharacter.Character.PassiveSkill != null && attackCharacter.Character.PassiveSkill.ShouldJudgeCritical)
                {
                    criticalHit = attackCharacter.Character.PassiveSkill.JudgeCritical;
                }
                else
                {
                    // The hit is critical when another attacker's last attack included this target
                    // and the current frame lies inside its window. Example: LastAttackFrameCount
                    // 100 and CriticalRangeFrame 30 make frames 100 to 129 critical; frame 130 is
                    // not.
                    criticalHit = players.Where(x => x.Character.DeckPosition != attackCharacter.Character.DeckPosition).Any(x =>
                            x.Attack.LastTargetDeckPositions.Contains(attackMotion.TargetCharacters[index].Character.DeckPosition) &&
                            x.Attack.LastAttackFrameCount <= attackFrameCount &&
                            attackFrameCount < x.Attack.LastAttackFrameCount + x.Character.CriticalRangeFrame);
                }

                // Chase actions never crit, whatever the passive skill or the timing said.
                if (isChaseAction)
                {
                    criticalHit = false;
                }

                // Dictionary.Add throws if two targets share a deck position, so each target must
                // sit on its own position.
                criticalHitDictionary.Add(attackMotion.TargetCharacters[index].Character.DeckPosition, criticalHit);


                int shieldBreakRate;
                // The stage gimmick decides per target position whether this hit wears the shield
                // down; otherwise the current rate is used unchanged.
                if (battleManager.Battle.StageGimmick.CanDecrementShieldBreakRate(attackMotion.TargetCharacters[index].Character.DeckPosition))
                {
                    shieldBreakRate = attackMotion.TargetCharacters[index].Character
                        .DecrementShieldBreakRate(attackCharacter.Character.WeaponType,currentHitCount,
                                                  criticalHit,
                                                  attackCharacter.Character.DeckPosition);
                }
                else
                {
                    shieldBreakRate = attackMotion.TargetCharacters[index].Character.ShieldBreakRate;
                }

                // Attack power and the target's defense and max HP are read through Get() at this
                // moment. IsBurstAttack is fixed to false here.
                var arithmeticParameter = new BattleArithmeticParameter
                    {
                        AttackerType = attackCharacter.Character.PlayerType,
                        DeckPosition = attackCharacter.Character.DeckPosition,
                        ElementType = attackCharacter.Character.ElementType,
                        AttackMotion = attackMotion,
                        AttackPower = attackCharacter.Character.AttackPower.Get(),
                        CurrentHitCount = currentHitCount,
                        IsBurstAttack = false,
                        DamagePercentage = attackMotion.DamagePercentage,
                        IsCritical = criticalHitDictionary[attackMotion.TargetCharacters[index].Character.DeckPosition],
                        AttackPowerBuff = attackCharacter.Character.AttackPowerBuff,
                        AttackFrameCount = attackFrameCount,
                        TargetDeckPosition = attackMotion.TargetCharacters[index].Character.DeckPosition,
                        TargetElementType = attackMotion.TargetCharacters[index].Character.ElementType,
                        TargetCurrentTotalDamage = attackMotion.TargetCharacters[index].CurrentTotalDamage,
                        TargetDefense = attackMotion.TargetCharacters[index].Character.Defense.Get(),
                        TargetMaxHitPoint = attackMotion.TargetCharacters[index].Character.MaxHitPoint.Get(),
                        IsTargetDied = attackMotion.TargetCharacters[index].IsDied,
                        DefenseBuff = attackMotion.TargetCharacters[index].Character.DefenseBuff,
                        IsGuard = attackMotion.TargetCharacters[index].IsGuard,
                        IsTargetShieldBreak = attackMotion.TargetCharacters[index].Character.IsShieldBreak.Value,
                        ShieldBreakRate = shieldBreakRate,
                        ComboCount = battleManager.Combo.Count.Value,
                        IsPlayerTurn = battleManager.Turn.IsPlayer.Value
                    };

                if (isChaseAction)
                {
                    // This runs before the aura step, so the aura, limit and stage gimmicks all
                    // see the chase-adjusted values.
                    arithmeticParameter = battleManager.ChaseAction.CalculateChaseAttack(arithmeticParameter);
                }

                // Each gimmick step takes the parameter and returns the one used next. The order
                // chase, aura, limit, stage decides which changes a later step can override.
                arithmeticParameter = battleManager.AuraGimmick.OnExeucteAttackCalculateEffect(
                                                        attackMotion.TargetCharacters[index].Character.DeckPosition, arithmeticParameter);

                //オーラギミックにより変更があった
                if (shieldBreakRate != arithmeticParameter.ShieldBreakRate)
                {
                    // Only a shield break rate changed by the aura step is written back to the
                    // target character. Changes made by the limit or stage steps stay inside the
                    // parameter.
                    attackMotion.TargetCharacters[index].Character.SetShieldBreakRate(arithmeticParameter.ShieldBreakRate);
                }

                arithmeticParameter = battleManager.Battle.LimitGimmick.ExecuteAttackCalculateAction(arithmeticParameter);

                arithmeticParameter = battleManager.Battle.StageGimmick.ExecuteAttackCalculateAction(arithmeticParameter);

                //ダメージ計算結果を取得
                var attackResult = BattleArithmetic.GetAttackResultModel(arithmeticParameter);

                //クリティカルかつアビリティ状態異常付与が満たされている場合、状態異常を付与する
                if (attackResult.IsCritical && attackCharacter.Character.PassiveSkill != null && attackCharacter.Character.PassiveSkill.ShouldDrawAddAbnormalStateInCritical)
                {
                    // Tests IsCritical on the computed result rather than the local criticalHit
                    // flag, and the passive skill may replace the result.
                    attackResult = attackCharacter.Character.PassiveSkill.DrawAddAbnormalStateInCritical(attackResult);
                }

                attackResults.Add(attackResult);
            }

            // There is one result per target, in target order.
            return attackResults.ToArray();
        }
    }
}
