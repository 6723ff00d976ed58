/*
 * A passive skill that forces critical hits. ShouldJudgeCritical is its one true flag, and
 * JudgeCritical always returns true, with no chance roll and no value read from the master record.
 * The stage-gimmick checks return false for any gimmick, and the actions paired with false flags
 * throw.
 */
using System;
using Burst.Shared.Dto.Battle.Core;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.Battle.Const;
using static Burst.Shared.Common.AppCode;

namespace Assets.Scripts.Core.Battle.BattleCore.PassiveSkills {
    /// <summary>
    /// クリティカルダメージUP
    /// </summary>
    public class PassiveSkillCriticalUp : AbstractPassiveSkill {
        /// <summary>
        /// Stored but not read here, so changing the master values has no effect on this skill's
        /// result.
        /// </summary>
        protected readonly PassiveSkillMasterDto PassiveSkillMaster;

        public PassiveSkillCriticalUp(PassiveSkillMasterDto passiveSkillMaster, AbstractCharacterController trigger) : base(trigger) {
            PassiveSkillMaster = passiveSkillMaster;
        }

        public override bool ShouldExeucteAttackResultEffect {
            get { return false; }
        }

        public override bool ShouldAddOnBurstGauge {
            get { return false; }
        }

        /// <summary>
        /// Enables JudgeCritical; together the two make up all of this skill's behaviour.
        /// </summary>
        public override bool ShouldJudgeCritical {
            get { return true; }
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
        /// False for any gimmick, so no stage gimmick action is enabled by this skill.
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

        public override float GetBurstGaugeAddOnRate {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Always true, so every judgement routed through this skill comes out critical, whatever
        /// the attacker, target or turn.
        /// </summary>
        public override bool JudgeCritical {
            get { return true; }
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
