/*
 * A passive skill that scales down the EffectPoint of attacks made by the opposing side when the
 * attacker's element is in a chosen set. It builds an ElementTypeFlags mask from DetailCategory
 * and tests the attacker's element with CanExecuteTarget. ExeucteAttackResultEffect then
 * multiplies EffectPoint by (100 - EffectValue1) percent, editing the passed result in place. A
 * nonzero EffectPoint never comes out as 0, and an EffectPoint of 0 stays 0.
 */
using System;
using Assets.Scripts.Components.Common;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;
using Burst.Shared.Dto.Character;

namespace Assets.Scripts.Core.Battle.BattleCore.PassiveSkills {
	/// <summary>
	/// 相手の特定属性攻撃力DOWN
	/// </summary>
	public class PassiveSkillElementResistance : AbstractPassiveSkill {
        protected readonly PassiveSkillMasterDto PassiveSkillMaster;
        /// <summary>
        /// Attacker elements this skill resists, held as a bit mask that can contain several
        /// elements.
        /// </summary>
        private readonly ElementTypeFlags _targetElement;

        public PassiveSkillElementResistance(PassiveSkillMasterDto passiveSkillMaster, AbstractCharacterController trigger) : base(trigger) {
            PassiveSkillMaster = passiveSkillMaster;
            // DetailCategory is cast numerically to flags, so the master category directly encodes
            // the set of elements.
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
        /// Maps the single element onto its flag and checks that the flag is set in the mask.
        /// Elements outside the six cases are never resisted.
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
            return ((_targetElement & targetElement) == targetElement);
        }

        public override AttackResultDto ExeucteAttackResultEffect(AttackResultDto result) {
            // Applies only during the opponent's turn. When the owner's side is the one taking the
            // turn, the owner is attacking, so the resistance is skipped.
            if (Trigger.PlayerType == SingletonMonoBehaviour<BattleManager>.Instance.Turn.TurnSide.Value) { //自分の効果は無視
                return result;
            }

            // The attacker is looked up because the element checked is the attacker's. If no
            // attacker is found, the result is left unchanged.
            var attackCharacter = SingletonMonoBehaviour<BattleManager>.Instance.GetAttackCharacterController(result.DeckPosition);
            if (attackCharacter == null) {
                return result;
            }

            if (!CanExecuteTarget(attackCharacter.Character.ElementType)) {
                return result;
            }

            // Returning early on zero matters because the -1 substitution below would otherwise
            // turn a zero into a nonzero value.
            if (result.EffectPoint == 0) { //0はそのままにする
                return result;
            }
            // Float math followed by truncation toward zero. EffectPoint -150 with EffectValue1 30
            // gives -150*70/100 = -105. An EffectValue1 of 100 gives 0, which the next step turns
            // into -1.
            result.EffectPoint = (int) ((result.EffectPoint*(100f - PassiveSkillMaster.EffectValue1)/100f));
            // Keeps a hit that was nonzero from vanishing. An EffectPoint of -1 with EffectValue1
            // 60 gives -0.4, which truncates to 0 and is then set to -1.
            if (result.EffectPoint == 0) { //威力が計算結果0になったら-1とする
                result.EffectPoint = -1;
            }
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
