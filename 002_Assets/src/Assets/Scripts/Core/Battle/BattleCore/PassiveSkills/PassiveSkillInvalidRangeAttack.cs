/*
 * Passive skill for a defender that cancels the damage of non-burst ranged attacks made against
 * the owner's side. ShouldExeucteAttackResultEffect is its only raised flag, and every other check
 * returns false for any input. The work therefore happens in ExeucteAttackResultEffect, which
 * reads the turn side and the attacker from BattleManager and zeroes EffectPoint on the passed
 * result. Melee hits, burst-skill hits and hits made during the owner's own turn come back
 * unchanged.
 */
using System;
using Assets.Scripts.Components.Common;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Core;
using Burst.Shared.Dto.Character;

namespace Assets.Scripts.Core.Battle.BattleCore.PassiveSkills
{
    /// <summary>
    /// 【防御役】射撃無効(バーストスキルは除く)
    /// </summary>
    public class PassiveSkillInvalidRangeAttack : AbstractPassiveSkill
    {
        protected readonly PassiveSkillMasterDto PassiveSkillMaster;

        public PassiveSkillInvalidRangeAttack(PassiveSkillMasterDto passiveSkillMaster, AbstractCharacterController trigger)
            : base(trigger)
        {
            PassiveSkillMaster = passiveSkillMaster;
        }

        public override bool ShouldExeucteAttackResultEffect
        {
            get { return true; }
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

        public override bool ShouldExecuteStageGimmickAttackResult(StageGimmickMasterDto stageGimmickMaster)
        {
            return false;
        }

        public override bool ShouldInvalidStageGimmick(StageGimmickMasterDto stageGimmickMaster)
        {
            return false;
        }

        /// <summary>
        /// The burst test sits ahead of the ranged test, so a burst attack that is also ranged
        /// keeps its damage. Example: a non-burst ranged hit with EffectPoint 1200 leaves with 0,
        /// while the same hit flagged IsBurstAttack leaves with 1200. The result is changed in
        /// place and also returned.
        /// </summary>
        public override AttackResultDto ExeucteAttackResultEffect(AttackResultDto result)
        {
            // 対象でなければ何もしない
            if (Trigger.PlayerType == SingletonMonoBehaviour<BattleManager>.Instance.Turn.TurnSide.Value)
            {
                // The owner's side is the one attacking this turn, so this defensive effect does
                // not apply.
                return result;
            }

            // 攻撃者を取得
            var attackController = SingletonMonoBehaviour<BattleManager>.Instance.GetAttackCharacterController(result.DeckPosition);

            // 攻撃者なければ
            if (attackController == null)
            {
                // No attacker was found at result.DeckPosition, so the hit passes through
                // unmodified. The controller is fetched only for this existence check.
                return result;
            }
            
            // バーストスキルならば
            if (result.IsBurstAttack)
            {
                // Burst-skill hits are exempt even when ranged, so this exit must stay before the
                // IsRanged check.
                return result;
            }

            // 攻撃種別が射撃攻撃なら
            if (result.IsRanged)
            {
                // ダメージをなしに
                result.EffectPoint = 0;
            }

            // Non-ranged hits reach this line with EffectPoint unchanged.
            return result;
        }

        #region 未実装
        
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
