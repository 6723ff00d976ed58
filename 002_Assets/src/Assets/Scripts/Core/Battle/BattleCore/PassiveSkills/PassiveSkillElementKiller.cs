/*
 * A passive skill that changes the EffectPoint of its owner's attacks against targets of chosen
 * elements. The constructor turns the master DetailCategory into an ElementTypeFlags mask.
 * CanExecuteTarget maps the target's single ElementType onto one flag and tests it against that
 * mask. ExeucteAttackResultEffect applies the change only during the owner's own turn, subtracting
 * EffectValue1 from EffectPoint. The result object is edited in place and then returned.
 */
using System;
using Assets.Scripts.Components.Common;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;
using Burst.Shared.Dto.Character;

namespace Assets.Scripts.Core.Battle.BattleCore.PassiveSkills {
	/// <summary>
	/// 特定属性攻撃力UP
	/// </summary>
	public class PassiveSkillElementKiller : AbstractPassiveSkill {
        protected readonly PassiveSkillMasterDto PassiveSkillMaster;

        /// <summary>
        /// Bit mask of target elements. Several bits may be set, so one skill can cover more than
        /// one element.
        /// </summary>
        private readonly ElementTypeFlags _targetElement;

        public PassiveSkillElementKiller(PassiveSkillMasterDto passiveSkillMaster, AbstractCharacterController trigger) : base(trigger) {
	        PassiveSkillMaster = passiveSkillMaster;
	        // DetailCategory is read as a number and reinterpreted as flags, so a category holding
	        // the bits of ElementTypeFlags.火 and ElementTypeFlags.水 covers both elements.
	        _targetElement = (ElementTypeFlags) (int) passiveSkillMaster.DetailCategory;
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

        public override bool ShouldInvalidWall {
            get { return false; }
        }

        public override bool ShouldExecuteStageGimmickAttackResult(StageGimmickMasterDto stageGimmickMaster) {
            return false;
        }

        public override bool ShouldInvalidStageGimmick(StageGimmickMasterDto stageGimmickMaster) {
            return false;
        }

        public override AttackResultDto DrawAddAbnormalStateInCritical(AttackResultDto result) {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns true only when the mask contains the bit for this element. Any ElementType
        /// outside the six listed cases returns false.
        /// </summary>
        private bool CanExecuteTarget(ElementType element) {
            ElementTypeFlags targetElement;
            switch (element) {
                case ElementType.火://火属性
                    targetElement = ElementTypeFlags.火;
                    break;
                case ElementType.水://水属性
                    targetElement = ElementTypeFlags.水;
                    break;
                case ElementType.木://木属性
                    targetElement = ElementTypeFlags.木;
                    break;
                case ElementType.闇://闇属性
                    targetElement = ElementTypeFlags.闇;
                    break;
                case ElementType.光://光属性
                    targetElement = ElementTypeFlags.光;
                    break;
                case ElementType.無://無属性
                    targetElement = ElementTypeFlags.無;
                    break;
                default:
                    return false;
            }
            // targetElement holds exactly one flag, so this is a plain test of whether that flag
            // is set in _targetElement.
            return ((_targetElement & targetElement) == targetElement);
        }

        public override AttackResultDto ExeucteAttackResultEffect(AttackResultDto result) {
            // This check is the reverse of the one in the resistance and wall skills: the effect
            // applies only while the owner's side is taking the turn, that is, when the owner is
            // the attacker.
            if (Trigger.PlayerType != SingletonMonoBehaviour<BattleManager>.Instance.Turn.TurnSide.Value) { //相手の効果は無視
                return result;
            }

            // The target, not the attacker, is looked up, because the element tested is the
            // target's. If no target is found, the result is returned unchanged.
            var targetCharacter = SingletonMonoBehaviour<BattleManager>.Instance.GetTargetCharacterController(result.TargetDeckPosition);
            if (targetCharacter == null) {
                return result;
            }

            if (!CanExecuteTarget(targetCharacter.Character.ElementType)) {
                return result;
            }

            // An attack carrying an EffectPoint of 0 is left alone, so the subtraction below never
            // makes it nonzero.
            if (result.EffectPoint == 0) { //0はそのままにする
                return result;
            }
            // EffectValue1 is truncated to int before the subtraction. With EffectPoint -100 and
            // EffectValue1 20.7, the result is -120.
            result.EffectPoint -= (int) PassiveSkillMaster.EffectValue1;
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
    }
}
