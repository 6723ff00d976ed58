/*
 * A passive skill that cancels burst attacks made against its owner's side. Its one true flag is
 * ShouldExeucteAttackResultEffect. ExeucteAttackResultEffect edits the passed AttackResultDto in
 * place and sets EffectPoint to 0 only when every check passes. It reads the current turn side and
 * the attacker from the BattleManager singleton. It lets an attacker through when the attacker's
 * own passive skill reports ShouldInvalidWall, a flag this class itself reports as false.
 */
using System;
using Assets.Scripts.Components.Common;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;
using Burst.Shared.Dto.Character;

namespace Assets.Scripts.Core.Battle.BattleCore.PassiveSkills {
	/// <summary>
	/// 相手のバースト攻撃対策
	/// </summary>
	public class PassiveSkillBurstWall : AbstractPassiveSkill {
	    /// <summary>
	    /// Kept from construction. The wall logic reads nothing from it, so no master value tunes
	    /// the effect.
	    /// </summary>
	    protected readonly PassiveSkillMasterDto PassiveSkillMaster;

	    public PassiveSkillBurstWall(PassiveSkillMasterDto passiveSkillMaster, AbstractCharacterController trigger) : base(trigger) {
	        PassiveSkillMaster = passiveSkillMaster;
	    }

	    public override bool ShouldExeucteAttackResultEffect {
            get { return true; }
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

        /// <summary>
        /// False here, so an attacker holding this skill gets no way through another side's wall.
        /// </summary>
        public override bool ShouldInvalidWall {
            get { return false; }
        }

        public override bool ShouldExecuteStageGimmickAttackResult(StageGimmickMasterDto stageGimmickMaster) {
            return false;
        }

        public override bool ShouldInvalidStageGimmick(StageGimmickMasterDto stageGimmickMaster) {
            return false;
        }

        public override AttackResultDto ExeucteAttackResultEffect(AttackResultDto result) {
            // When the owner's side is the side taking the turn, the owner is the one attacking,
            // so the wall applies only during the opponent's turn.
            if (Trigger.PlayerType == SingletonMonoBehaviour<BattleManager>.Instance.Turn.TurnSide.Value) { //自分の効果は無視
                return result;
            }

            // The attacker is found by the result's DeckPosition. If no attacker is found, the
            // result is returned unchanged.
            var attackCharacter = SingletonMonoBehaviour<BattleManager>.Instance.GetAttackCharacterController(result.DeckPosition);
            if (attackCharacter == null) {
                return result;
            }
            // An attacker whose passive skill reports ShouldInvalidWall goes through. An attacker
            // with no passive skill is still subject to the wall.
            if (attackCharacter.Character.PassiveSkill != null && attackCharacter.Character.PassiveSkill.ShouldInvalidWall) {
                return result;
            }

            // Only burst attacks are affected; ordinary hits keep their EffectPoint.
            if (!result.IsBurstAttack) {
                return result;
            }
            // Set to zero rather than reduced, so a burst of any strength is cancelled in full.
            // The same object is returned after the change.
            result.EffectPoint = 0;
            return result;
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

        public override AttackResultDto DrawAddAbnormalStateInCritical(AttackResultDto result) {
            throw new NotImplementedException();
        }
    }
}
