/*
 * Combines two passive skills, built by PassiveSkillFactory from two master records with the same
 * trigger, and presents them as one skill. Each Should flag and Should check is the OR of the two
 * parts, and a null part counts as false. Each operation calls a part only when that part's own
 * Should flag or check is true, with Passive01 always before Passive02. The attack-result,
 * shield-break and abnormal-state operations feed the first part's output into the second. The
 * burst rate is a sum, and JudgeCritical is an OR.
 */
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Core;
using Burst.Shared.Dto.Character;

namespace Assets.Scripts.Core.Battle.BattleCore.PassiveSkills
{
    /// <summary>
    /// 上記複数の複合PS
    /// </summary>
    public class PassiveSkillMultiply : AbstractPassiveSkill
    {
        /// <summary>
        /// パッシブスキルマスター配列
        /// </summary>
        protected readonly PassiveSkillMasterDto[] PassiveSkillMasters;
        
        /// <summary>
        /// パッシブスキル1
        /// </summary>
        protected readonly AbstractPassiveSkill Passive01;

        /// <summary>
        /// パッシブスキル2
        /// </summary>
        protected readonly AbstractPassiveSkill Passive02;

        public PassiveSkillMultiply(PassiveSkillMasterDto passiveSkillMaster01, PassiveSkillMasterDto passiveSkillMaster02, AbstractCharacterController trigger)
            : base(trigger)
        {
            // Masters are kept in constructor order, matching Passive01 and Passive02.
            PassiveSkillMasters = new [] {passiveSkillMaster01, passiveSkillMaster02 };
            // Every member below null-checks each part, so a part the factory does not build
            // simply drops out.
            Passive01 = PassiveSkillFactory.CreateInstance(passiveSkillMaster01, trigger: trigger);
            Passive02 = PassiveSkillFactory.CreateInstance(passiveSkillMaster02, trigger: trigger);
        }
        
        public override bool ShouldExeucteAttackResultEffect
        {
            get
            {
                // True when either part wants to change attack results; for example,
                // InvalidRangeAttack paired with InvalidWall gives true.
                return (Passive01 != null && Passive01.ShouldExeucteAttackResultEffect
                     || Passive02 != null && Passive02.ShouldExeucteAttackResultEffect);
            }
        }

        public override bool ShouldAddOnBurstGauge
        {
            get
            {
                return (Passive01 != null && Passive01.ShouldAddOnBurstGauge
                     || Passive02 != null && Passive02.ShouldAddOnBurstGauge);
            }
        }
        
        public override bool ShouldJudgeCritical
        {
            get
            {
                return (Passive01 != null && Passive01.ShouldJudgeCritical
                     || Passive02 != null && Passive02.ShouldJudgeCritical);
            }
        }

        public override bool ShouldDecrementShieldBreakRate
        {
            get
            {
                return (Passive01 != null && Passive01.ShouldDecrementShieldBreakRate
                     || Passive02 != null && Passive02.ShouldDecrementShieldBreakRate);
            }
        }
        
        public override bool ShouldExecuteAuraGimmickAttackResult
        {
            get
            {
                return (Passive01 != null && Passive01.ShouldExecuteAuraGimmickAttackResult
                     || Passive02 != null && Passive02.ShouldExecuteAuraGimmickAttackResult);
            }
        }

        public override bool ShouldDrawAddAbnormalStateInCritical
        {
            get
            {
                return (Passive01 != null && Passive01.ShouldDrawAddAbnormalStateInCritical
                     || Passive02 != null && Passive02.ShouldDrawAddAbnormalStateInCritical);
            }
        }

        public override bool ShouldInvalidWall
        {
            get
            {
                return (Passive01 != null && Passive01.ShouldInvalidWall
                     || Passive02 != null && Passive02.ShouldInvalidWall);
            }
        }

        public override float GetBurstGaugeAddOnRate
        {
            get
            {
                // Only parts whose ShouldAddOnBurstGauge is true add to the sum. Rates of 0.1 and
                // 0.25 give 0.35, and the result stays 0 when neither part opts in.
                float addRate = 0f;
                
                if (Passive01 != null && Passive01.ShouldAddOnBurstGauge)
                {
                    addRate += Passive01.GetBurstGaugeAddOnRate;
                }
                
                if (Passive02 != null && Passive02.ShouldAddOnBurstGauge)
                {
                    addRate += Passive02.GetBurstGaugeAddOnRate;
                }

                return addRate;
            }
        }

        public override bool JudgeCritical
        {
            get
            {
                // Both results are computed before they are combined, so Passive02.JudgeCritical
                // is read even when result01 is already true; the returned value equals result01
                // || result02. A part whose ShouldJudgeCritical is false counts as false, and its
                // JudgeCritical is not read.
                bool result01 = Passive01 != null && Passive01.ShouldJudgeCritical && Passive01.JudgeCritical;
                bool result02 = Passive02 != null && Passive02.ShouldJudgeCritical && Passive02.JudgeCritical;

                return result01 ? true : result02;
            }
        }
        
        public override bool ShouldExecuteStageGimmickAttackResult(StageGimmickMasterDto stageGimmickMaster)
        {
            return (Passive01 != null && (Passive01.ShouldExecuteStageGimmickAttackResult(stageGimmickMaster))
                    || Passive02 != null && (Passive02.ShouldExecuteStageGimmickAttackResult(stageGimmickMaster)));
        }

        /// <summary>
        /// True if either part ignores the given gimmick; for example, pairing InvalidSphere with
        /// any other skill gives true for a スフィア master.
        /// </summary>
        public override bool ShouldInvalidStageGimmick(StageGimmickMasterDto stageGimmickMaster)
        {
            return (Passive01 != null && (Passive01.ShouldInvalidStageGimmick(stageGimmickMaster))
                    || Passive02 != null && (Passive02.ShouldInvalidStageGimmick(stageGimmickMaster)));
        }

        /// <summary>
        /// Passive02 receives whatever Passive01 returned, so order matters when both parts act.
        /// Pairing InvalidCountDown with InvalidRangeAttack runs the countdown stop before the
        /// ranged-damage check.
        /// </summary>
        public override AttackResultDto ExeucteAttackResultEffect(AttackResultDto result)
        {
            if (Passive01 != null && Passive01.ShouldExeucteAttackResultEffect)
            {
                result = Passive01.ExeucteAttackResultEffect(result);
            }
            
            if (Passive02 != null && Passive02.ShouldExeucteAttackResultEffect)
            {
                result = Passive02.ExeucteAttackResultEffect(result);
            }

            return result;
        }


        /// <summary>
        /// The rate is chained through both parts. Two shield breakers, each with EffectValue1 of
        /// 10, turn a critical rate of 30 into 20 and then 10, provided neither random roll zeroes
        /// it first.
        /// </summary>
        public override int DecrementShieldBreakRate(int shieldBreakRate, bool isCritical)
        {
            if (Passive01 != null && Passive01.ShouldDecrementShieldBreakRate)
            {
                shieldBreakRate = Passive01.DecrementShieldBreakRate(shieldBreakRate, isCritical);
            }
            
            if (Passive02 != null && Passive02.ShouldDecrementShieldBreakRate)
            {
                shieldBreakRate = Passive02.DecrementShieldBreakRate(shieldBreakRate, isCritical);
            }

            return shieldBreakRate;
        }

        /// <summary>
        /// Each opted-in part runs with the same arguments. The master also goes to each part's own
        /// Should check, so the two parts may decide differently for the same gimmick.
        /// </summary>
        public override void ExecuteStageGimmickAttackResult(StageGimmickMasterDto stageGimmickMaster, int attackCharacterId, DeckPosition? deckPosition, bool isMine)
        {
            if (Passive01 != null && Passive01.ShouldExecuteStageGimmickAttackResult(stageGimmickMaster))
            {
                Passive01.ExecuteStageGimmickAttackResult(stageGimmickMaster, attackCharacterId, deckPosition, isMine);
            }
            
            if (Passive02 != null && Passive02.ShouldExecuteStageGimmickAttackResult(stageGimmickMaster))
            {
                Passive02.ExecuteStageGimmickAttackResult(stageGimmickMaster, attackCharacterId, deckPosition, isMine);
            }
        }

        /// <summary>
        /// Follows the same pattern, gated by each part's ShouldExecuteAuraGimmickAttackResult.
        /// </summary>
        public override void ExecuteAuraGimmickAttackResult(int attackCharacterId)
        {
            if (Passive01 != null && Passive01.ShouldExecuteAuraGimmickAttackResult)
            {
                Passive01.ExecuteAuraGimmickAttackResult(attackCharacterId);
            }
            
            if (Passive02 != null && Passive02.ShouldExecuteAuraGimmickAttackResult)
            {
                Passive02.ExecuteAuraGimmickAttackResult(attackCharacterId);
            }
        }

        /// <summary>
        /// Chained like ExeucteAttackResultEffect, so Passive02 works on Passive01's output.
        /// </summary>
        public override AttackResultDto DrawAddAbnormalStateInCritical(AttackResultDto result)
        {
            if (Passive01 != null && Passive01.ShouldDrawAddAbnormalStateInCritical)
            {
                result = Passive01.DrawAddAbnormalStateInCritical(result);
            }
            
            if (Passive02 != null && Passive02.ShouldDrawAddAbnormalStateInCritical)
            {
                result = Passive02.DrawAddAbnormalStateInCritical(result);
            }

            return result;
        }
    }
}
