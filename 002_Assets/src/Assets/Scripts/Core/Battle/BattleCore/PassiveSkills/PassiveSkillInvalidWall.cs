/*
 * Passive skill that lets its owner ignore walls; ShouldInvalidWall is the one flag that returns
 * true. Every other flag, and both master-based checks, return false whatever the input. As a
 * result, the skill adds no attack-result, burst-gauge, critical, shield-break, aura or stage
 * gimmick behaviour of its own. Callers see the wall immunity only by reading that flag.
 */
using System;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Core;
using Burst.Shared.Dto.Character;

namespace Assets.Scripts.Core.Battle.BattleCore.PassiveSkills
{
    /// <summary>
    /// 【スペシャリスト】壁無効
    /// </summary>
    public class PassiveSkillInvalidWall : AbstractPassiveSkill
    {
        protected readonly PassiveSkillMasterDto PassiveSkillMaster;

        public PassiveSkillInvalidWall(PassiveSkillMasterDto passiveSkillMaster, AbstractCharacterController trigger)
            :base(trigger)
        {
            PassiveSkillMaster = passiveSkillMaster;
        }
        
        public override bool ShouldExeucteAttackResultEffect
        {
            get { return false; }
        }

        public override bool ShouldAddOnBurstGauge
        {
            get { return false; }
        }

        public override bool ShouldJudgeCritical
        {
            get { return false; }
        }

        public override bool ShouldDecrementShieldBreakRate
        {
            get { return false; }
        }
        
        public override bool ShouldExecuteAuraGimmickAttackResult
        {
            get { return false; }
        }

        public override bool ShouldDrawAddAbnormalStateInCritical
        {
            get { return false; }
        }

        /// <summary>
        /// This is the skill's single capability. A PassiveSkillMultiply holding this skill also
        /// reports true here, because that class ORs this flag across its two parts.
        /// </summary>
        public override bool ShouldInvalidWall
        {
            get { return true; }
        }

        /// <summary>
        /// The argument is never read, so every master, null included, gives false.
        /// </summary>
        public override bool ShouldExecuteStageGimmickAttackResult(StageGimmickMasterDto stageGimmickMaster)
        {
            return false;
        }

        /// <summary>
        /// Wall immunity does not reach stage gimmicks; this is false for any master.
        /// </summary>
        public override bool ShouldInvalidStageGimmick(StageGimmickMasterDto stageGimmickMaster)
        {
            return false;
        }

        #region 未実装

        public override AttackResultDto ExeucteAttackResultEffect(AttackResultDto result)
        {
            throw new System.NotImplementedException();
        }

        public override float GetBurstGaugeAddOnRate
        {
            get { throw new NotImplementedException(); }
        }

        public override bool JudgeCritical
        {
            get { throw new NotImplementedException(); }
        }

        public override int DecrementShieldBreakRate(int shieldBreakRate, bool isCritical)
        {
            throw new NotImplementedException();
        }

        public override void ExecuteStageGimmickAttackResult(StageGimmickMasterDto stageGimmickMaster, int attackCharacterId, DeckPosition? deckPosition, bool isMine)
        {
            throw new NotImplementedException();
        }
        
        public override void ExecuteAuraGimmickAttackResult(int attackCharacterId)
        {
            throw new NotImplementedException();
        }

        public override AttackResultDto DrawAddAbnormalStateInCritical(AttackResultDto result)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
