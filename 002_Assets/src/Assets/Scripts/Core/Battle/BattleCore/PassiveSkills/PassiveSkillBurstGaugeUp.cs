/*
 * A passive skill whose only effect is a rate for the burst gauge. ShouldAddOnBurstGauge is its
 * one true flag, and GetBurstGaugeAddOnRate returns EffectValue1 from the master record. The
 * stage-gimmick checks return false for any gimmick, and the actions tied to false flags throw.
 * The rate is returned as stored, so how it scales the gauge is up to the caller.
 */
using System;
using Burst.Shared.Dto.Battle.Core;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.Battle.Const;
using static Burst.Shared.Common.AppCode;

namespace Assets.Scripts.Core.Battle.BattleCore.PassiveSkills {
    /// <summary>
    /// バーストゲージ上昇量UP
    /// </summary>
    public class PassiveSkillBurstGaugeUp : AbstractPassiveSkill {
        /// <summary>
        /// Source of the rate. It is read on every access of GetBurstGaugeAddOnRate, so a change to
        /// the record's EffectValue1 shows up on the next read.
        /// </summary>
        protected readonly PassiveSkillMasterDto PassiveSkillMaster;

        public PassiveSkillBurstGaugeUp(PassiveSkillMasterDto passiveSkillMaster, AbstractCharacterController trigger) : base(trigger) {
            PassiveSkillMaster = passiveSkillMaster;
        }

        public override bool ShouldExeucteAttackResultEffect {
            get { return false; }
        }


        /// <summary>
        /// Pairs with GetBurstGaugeAddOnRate, the only member here that returns data instead of
        /// throwing.
        /// </summary>
        public override bool ShouldAddOnBurstGauge {
            get { return true; }
        }

        public override bool ShouldJudgeCritical {
            get { return false; }
        }

        public override bool ShouldDecrementShieldBreakRate {
            get { return false; }
        }

        public override bool ShouldExecuteAuraGimmickAttackResult {
            get { return false; }
        }


        public override bool ShouldDrawAddAbnormalStateInCritical {
            get { return false; }
        }

        public override bool ShouldInvalidWall {
            get { return false; }
        }

        /// <summary>
        /// False for any gimmick, so stage gimmicks are never handled by this skill.
        /// </summary>
        public override bool ShouldExecuteStageGimmickAttackResult(StageGimmickMasterDto stageGimmickMaster) {
            return false;
        }

        public override bool ShouldInvalidStageGimmick(StageGimmickMasterDto stageGimmickMaster) {
            return false;
        }

        public override AttackResultDto DrawAddAbnormalStateInCritical(AttackResultDto result) {
            throw new NotImplementedException();
        }

        public override AttackResultDto ExeucteAttackResultEffect(AttackResultDto result) {
            throw new NotImplementedException();
        }

        /// <summary>
        /// No range check or conversion is applied. A master EffectValue1 of 10 yields 10f, and a
        /// zero or negative value passes through unchanged.
        /// </summary>
        public override float GetBurstGaugeAddOnRate {
            get { return PassiveSkillMaster.EffectValue1; }
        }

        public override bool JudgeCritical {
            get { throw new NotImplementedException(); }
        }

        public override int DecrementShieldBreakRate(int shieldBreakRate, bool isCritical) {
            throw new NotImplementedException();
        }

        public override void ExecuteStageGimmickAttackResult(StageGimmickMasterDto stageGimmickMaster, int attackCharacterId, DeckPosition? deckPosition, bool isMine) {
            throw new NotImplementedException();
        }

        public override void ExecuteAuraGimmickAttackResult(int attackCharacterId) {
            throw new NotImplementedException();
        }
    }
}
