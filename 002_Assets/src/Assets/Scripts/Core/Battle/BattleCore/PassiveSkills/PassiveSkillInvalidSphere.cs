/*
 * Passive skill whose only positive answer is ShouldInvalidStageGimmick, which returns true for a
 * stage gimmick master in the スフィア category. All boolean flags are constant false, and so is
 * ShouldExecuteStageGimmickAttackResult for any master. The skill therefore adds nothing to attack
 * results, burst gauge, criticals, shield breaking, walls or aura gimmicks. Callers learn about
 * the sphere exemption only by asking with a specific master.
 */
using System;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;
using Burst.Shared.Dto.Character;

namespace Assets.Scripts.Core.Battle.BattleCore.PassiveSkills
{
    /// <summary>
    /// 【スペシャリスト】守護球無効
    /// </summary>
    public class PassiveSkillInvalidSphere : AbstractPassiveSkill
    {
        protected readonly PassiveSkillMasterDto PassiveSkillMaster;

        public PassiveSkillInvalidSphere(PassiveSkillMasterDto passiveSkillMaster, AbstractCharacterController trigger)
            : base(trigger)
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

        public override bool ShouldInvalidWall
        {
            get { return false; }
        }

        /// <summary>
        /// Sphere exemption is reported through ShouldInvalidStageGimmick below rather than here,
        /// so this returns false for every master, null included.
        /// </summary>
        public override bool ShouldExecuteStageGimmickAttackResult(StageGimmickMasterDto stageGimmickMaster)
        {
            return false;
        }

        /// <summary>
        /// Decides on category alone. A sphere master gives true, any other category gives false,
        /// and a null master gives false instead of throwing.
        /// </summary>
        public override bool ShouldInvalidStageGimmick(StageGimmickMasterDto stageGimmickMaster)
        {
            // With no master there is nothing to exempt, and testing first avoids dereferencing
            // null.
            if (stageGimmickMaster == null)
            {
                return false;
            }
            // ダメージ・バフ・デバフ無効にするステージギミックかどうか
            return stageGimmickMaster.GimmickCategory == BattleConstBase.StageGimmickCategory.スフィア;
        }

        #region 未実装

        public override AttackResultDto DrawAddAbnormalStateInCritical(AttackResultDto result)
        {
            throw new NotImplementedException();
        }

        public override AttackResultDto ExeucteAttackResultEffect(AttackResultDto result)
        {
            throw new NotImplementedException();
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

        #endregion
    }
}
