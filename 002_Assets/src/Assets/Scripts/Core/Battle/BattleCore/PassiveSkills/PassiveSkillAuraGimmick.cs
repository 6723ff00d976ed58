/*
 * A passive skill that reacts only to the aura gimmick. Of its flags, only
 * ShouldExecuteAuraGimmickAttackResult returns true, and both stage-gimmick checks return false
 * for any gimmick. When the battle code acts on that flag, ExecuteAuraGimmickAttackResult forwards
 * the attacking character's id to the AuraGimmick held by the BattleManager singleton. The other
 * actions throw, and each of them is paired with a flag that returns false.
 */
using System;
using Assets.Scripts.Components.Common;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Core;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.Battle.Const;

namespace Assets.Scripts.Core.Battle.BattleCore.PassiveSkills {
    /// <summary>
    /// オーラギミック無効
    /// </summary>
    public class PassiveSkillAuraGimmick : AbstractPassiveSkill {
        /// <summary>
        /// Master record the skill was built from; this class reads nothing from it.
        /// </summary>
        protected readonly PassiveSkillMasterDto PassiveSkillMaster;

        public PassiveSkillAuraGimmick(PassiveSkillMasterDto passiveSkillMaster, AbstractCharacterController trigger) : base(trigger) {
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

        /// <summary>
        /// The one flag that is true here, matching ExecuteAuraGimmickAttackResult, the only action
        /// below that does work instead of throwing.
        /// </summary>
        public override bool ShouldExecuteAuraGimmickAttackResult {
            get { return true; }
        }

        public override bool ShouldDrawAddAbnormalStateInCritical {
            get { return false; }
        }

        public override bool ShouldInvalidWall {
            get { return false; }
        }

        /// <summary>
        /// False for every gimmick, including null, so this skill never enables
        /// ExecuteStageGimmickAttackResult.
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

        public override bool JudgeCritical {
            get { throw new NotImplementedException(); }
        }

        public override int DecrementShieldBreakRate(int shieldBreakRate, bool isCritical) {
            throw new NotImplementedException();
        }

        public override void ExecuteStageGimmickAttackResult(StageGimmickMasterDto stageGimmickMaster, int attackCharacterId, DeckPosition? deckPosition, bool isMine) {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Needs BattleManager to exist with its AuraGimmick set. The attacker id is passed on
        /// unchanged, and no master value tunes the call.
        /// </summary>
        public override void ExecuteAuraGimmickAttackResult(int attackCharacterId) {
            SingletonMonoBehaviour<BattleManager>.Instance.AuraGimmick.ExecuteExtinctionBadAura(attackCharacterId);
        }
    }
}
