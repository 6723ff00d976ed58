/*
 * Makes an attack critical when it lands shortly after another attacker hit the same target, for
 * Green auras only. The window is measured in attack frames from each attacker's last recorded
 * attack, and its length comes from EffectValue. The result-stage method only plays the aura's
 * effect and slice-in once.
 */
using System;
using System.Linq;
using Burst.Shared.Dto.Battle.Core;
using static Burst.Shared.Dto.Battle.Const.BattleConstBase;

namespace Assets.Scripts.Core.Battle.BattleCore.AuraGimmicks
{
    class AuraCriticalRate : AbstractAuraGimmick
	{
	    public AuraCriticalRate(AuraGimmickMasterDto auraGimmickMaster, AbstractCharacterController targetCharacterController)
            : base(auraGimmickMaster, targetCharacterController)
        {
        }

        #region IAuraGimmick

        public override bool IsAttackCalculateEffectType
        {
            get { return true; }
        }

        public override bool IsAttackResultEffectType
	    {
            get { return true; }
	    }

        public override bool IsDefeatEffectType
        {
            get { return false; }
        }

        public override bool IsAddBurstPoint
        {
            get { return false; }
        }

        /// <summary>
        /// For Green, the attack is critical when some attacker at a different deck position last
        /// hit the same target position and this attack's frame lies in [LastAttackFrameCount,
        /// LastAttackFrameCount + 2 × EffectValue). For example, with EffectValue 5 and a last
        /// attack at frame 100, frames 100 through 109 count. IsCritical is assigned either way, so
        /// a false result replaces an earlier true. Other categories return the parameter
        /// unchanged.
        /// </summary>
        public override BattleArithmeticParameter ExeucteAttackCalculateEffect(BattleArithmeticParameter parameter)
        {
            switch (AuraGimmickMaster.Category)
            {
                case AuraGimmickCategory.Green:

                    var attackers = BattleManager.Instance.GetAttackCharacterControllers();
                    var isCritical = attackers.Where(x => x.Character.DeckPosition != parameter.DeckPosition).Any(x =>
                        x.Attack.LastTargetDeckPositions.Contains(parameter.TargetDeckPosition)
                        && x.Attack.LastAttackFrameCount <= parameter.AttackFrameCount
                        && parameter.AttackFrameCount < x.Attack.LastAttackFrameCount + 2 * AuraGimmickMaster.EffectValue);

                    parameter.IsCritical = isCritical;
                    break;
            }
            return parameter;
        }

        /// <summary>
        /// Plays the aura effect and slice-in on the first call only, whatever the category, and
        /// passes the result through unchanged.
        /// </summary>
        public override AttackResultDto ExeucteAttackResultEffect(AbstractCharacterController attacker, AbstractCharacterController target, AttackResultDto result, bool isLastHit)
        {
            if (!IsInvokedEffect)
            {
                IsInvokedEffect = true;
                ShowAuraEffect();
                CreateSliceIn(AuraGimmickMaster.Category, PlayerType.Player, AuraGimmickMaster.SliceTitle, attacker.Character, true);
            }
            return result;
        }

        public override void ExeucteDefeatEffect(AbstractCharacterController attacker, AbstractCharacterController target)
        {
            throw new NotImplementedException();
        }

        public override float AddBurstPoint(float burstPoint)
        {
            throw new System.NotImplementedException();
        }

        #endregion
	}
}
