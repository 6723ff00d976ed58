/*
 * A passive skill tied to one stage gimmick category, エネミーリンク, which is held in
 * TargetStageGimmick. ShouldExecuteStageGimmickAttackResult tells the caller whether a given
 * gimmick has that category. ExecuteStageGimmickAttackResult then asks the StageGimmick of the
 * BattleManager's Battle to run ExecuteExtinction, passing through the attacker id, deck position
 * and side. Every other flag is false, and ShouldInvalidStageGimmick returns false for every
 * gimmick.
 */
using System;
using Assets.Scripts.Components.Common;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;
using Burst.Shared.Dto.Character;
using static Burst.Shared.Dto.Battle.Const.BattleConstBase;

namespace Assets.Scripts.Core.Battle.BattleCore.PassiveSkills {
    /// <summary>
    /// エネミー連撃ダメージ無効
    /// </summary>
    public class PassiveSkillEnemyLinkBreaker : AbstractPassiveSkill {
        /// <summary>
        /// The category compared in both stage-gimmick members. Changing it here changes which
        /// gimmick the checks accept, but the extinction call below names エネミーリンク directly.
        /// </summary>
        private const StageGimmickCategory TargetStageGimmick = StageGimmickCategory.エネミーリンク;

        /// <summary>
        /// Stored for the skill's lifetime; neither the check nor the extinction call reads it.
        /// </summary>
        protected readonly PassiveSkillMasterDto PassiveSkillMaster;

        public PassiveSkillEnemyLinkBreaker(PassiveSkillMasterDto passiveSkillMaster, AbstractCharacterController trigger) : base(trigger) {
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

        public override AttackResultDto DrawAddAbnormalStateInCritical(AttackResultDto result) {
            throw new NotImplementedException();
        }

        public override bool ShouldExecuteStageGimmickAttackResult(StageGimmickMasterDto stageGimmickMaster) {
            // A null gimmick is treated as not matching instead of raising an error.
            if (stageGimmickMaster == null) {
                return false;
            }
            return (stageGimmickMaster.GimmickCategory == TargetStageGimmick);
        }

        public override bool ShouldInvalidStageGimmick(StageGimmickMasterDto stageGimmickMaster) {
            return false;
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

        public override void ExecuteAuraGimmickAttackResult(int attackCharacterId) {
            throw new NotImplementedException();
        }

        public override void ExecuteStageGimmickAttackResult(StageGimmickMasterDto stageGimmickMaster, int attackCharacterId, DeckPosition? deckPosition, bool isMine) {
            // Reads GimmickCategory without a null check, so callers must pass a non-null gimmick.
            // The category is checked again here, so a gimmick of another category is ignored even
            // if this method is called for it.
            if (stageGimmickMaster.GimmickCategory != TargetStageGimmick) {
                return;
            }
            // deckPosition may be null and is passed on unchanged, together with isMine and the
            // attacker id.
            SingletonMonoBehaviour<BattleManager>.Instance.Battle.StageGimmick.ExecuteExtinction(StageGimmickCategory.エネミーリンク, attackCharacterId, deckPosition, isMine);
        }
    }
}
