/*
 * Scales the heart drop count of each attack result by EffectValue percent for Green and Purple
 * auras. The aura effect and slice-in play only on the first hit that triggers it.
 */
using System;
using Burst.Shared.Dto.Battle.Core;
using static Burst.Shared.Dto.Battle.Const.BattleConstBase;

namespace Assets.Scripts.Core.Battle.BattleCore.AuraGimmicks
{
	/// <summary>
	/// ハートドロップ率増加
	/// </summary>
	class AuraDropHeart : AbstractAuraGimmick
	{
        public AuraDropHeart(AuraGimmickMasterDto auraGimmickMaster, AbstractCharacterController targetCharacterController)
            : base(auraGimmickMaster, targetCharacterController)
        {
        }

        #region IAuraGimmick

        public override bool IsAttackCalculateEffectType
	    {
            get { return false; }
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

	    public override BattleArithmeticParameter ExeucteAttackCalculateEffect(BattleArithmeticParameter parameter)
	    {
	        throw new NotImplementedException();
	    }

	    /// <summary>
	    /// Green and Purple apply the same scaling and differ only in the slice-in's final
	    /// argument. Other categories return the result unchanged.
	    /// </summary>
	    public override AttackResultDto ExeucteAttackResultEffect(AbstractCharacterController attacker, AbstractCharacterController target, AttackResultDto result, bool isLastHit)
	    {
	        switch (AuraGimmickMaster.Category)
	        {
	            case AuraGimmickCategory.Green:

	                if (!IsInvokedEffect)
	                {
	                    IsInvokedEffect = true;
	                    ShowAuraEffect();
                        CreateSliceIn(AuraGimmickMaster.Category,PlayerType.Player,AuraGimmickMaster.SliceTitle,attacker.Character, true);
	                }
	                // EffectValue is cast to int before the multiply, then the product is divided
	                // by 100. For example, 2 hearts with EffectValue 150 become 3, and with 50
	                // become 1. Each call scales only its own result's count.
	                result.DropHeartCount = result.DropHeartCount * (int) AuraGimmickMaster.EffectValue / 100;
	                break;

	            case AuraGimmickCategory.Purple:

	                if (!IsInvokedEffect)
	                {
	                    IsInvokedEffect = true;
	                    ShowAuraEffect();
                        CreateSliceIn(AuraGimmickMaster.Category, PlayerType.Player, AuraGimmickMaster.SliceTitle, attacker.Character, false);
	                }
                    result.DropHeartCount = result.DropHeartCount * (int)AuraGimmickMaster.EffectValue / 100;
	                break;
	        }
	        return result;
	    }

	    public override void ExeucteDefeatEffect(AbstractCharacterController attacker, AbstractCharacterController target)
	    {
	        throw new System.NotImplementedException();
	    }

        public override float AddBurstPoint(float burstPoint)
        {
            throw new System.NotImplementedException();
        }

        #endregion
	}
}
