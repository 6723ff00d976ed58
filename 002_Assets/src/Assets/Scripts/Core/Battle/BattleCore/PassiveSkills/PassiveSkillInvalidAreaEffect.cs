/*
 * A passive skill that cancels one kind of stage gimmick. ShouldInvalidStageGimmick reports true
 * only for a gimmick of category エリアエフェクト, and every other flag, including
 * ShouldExecuteStageGimmickAttackResult, is false. The class performs no action itself; what
 * cancelling means is decided by the caller that reads the flag. The members tied to false flags
 * throw.
 */
using System;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;
using Burst.Shared.Dto.Character;

namespace Assets.Scripts.Core.Battle.BattleCore.PassiveSkills {
    /// <summary>
    /// 範囲攻撃無効
    /// </summary>
    public class PassiveSkillInvalidAreaEffect : AbstractPassiveSkill {
        /// <summary>
        /// Not read by this class; the category test alone decides the result.
        /// </summary>
        protected readonly PassiveSkillMasterDto PassiveSkillMaster;

        public PassiveSkillInvalidAreaEffect(PassiveSkillMasterDto passiveSkillMaster, AbstractCharacterController trigger) : base(trigger) {
            PassiveSkillMaster = passiveSkillMaster;
        }

        public override bool ShouldExeucteAttackResultEffect {
            get { return false; }
        }

        public override bool ShouldAddOnBurstGauge {
            get { return false; }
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
        /// False for any gimmick, so this skill never enables ExecuteStageGimmickAttackResult.
        /// </summary>
        public override bool ShouldExecuteStageGimmickAttackResult(StageGimmickMasterDto stageGimmickMaster) {
            return false;
        }

        public override bool ShouldInvalidStageGimmick(StageGimmickMasterDto stageGimmickMaster) {
            // A null gimmick is reported as not cancelled instead of throwing.
            if (stageGimmickMaster == null) {
                return false;
            }
            // Exact category match, so a gimmick of any other category, such as エネミーリンク, is never
            // cancelled by this skill.
            return (stageGimmickMaster.GimmickCategory == BattleConstBase.StageGimmickCategory.エリアエフェクト);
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
