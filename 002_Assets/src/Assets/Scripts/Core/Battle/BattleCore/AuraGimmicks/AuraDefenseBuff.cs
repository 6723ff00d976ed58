/*
 * Raises or lowers defense during damage calculation according to the aura's category, then marks
 * the hit visually. The calculation step changes DefenseBuff on the parameter it is given, and the
 * result step spawns the aura's effect on the struck target. Both steps react only to Green and
 * Purple.
 */
using System;
using Burst.Shared.Dto.Battle.Core;
using static Burst.Shared.Dto.Battle.Const.BattleConstBase;

namespace Assets.Scripts.Core.Battle.BattleCore.AuraGimmicks
{
	/// <summary>
	/// 防御力増減のオーラ
	/// </summary>
    class AuraDefenseBuff : AbstractAuraGimmick
	{
	    public AuraDefenseBuff(AuraGimmickMasterDto auraGimmickMaster, AbstractCharacterController targetCharacterController)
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
	    /// Shifts DefenseBuff by a fixed 0.5 rather than by EffectValue: Green lowers it and Purple
	    /// raises it, so a value of 1.0 becomes 0.5 or 1.5. Other categories leave the parameter as
	    /// it is.
	    /// </summary>
	    public override BattleArithmeticParameter ExeucteAttackCalculateEffect(BattleArithmeticParameter parameter)
	    {
	        switch (AuraGimmickMaster.Category)
	        {
	            case AuraGimmickCategory.Green:
	                parameter.DefenseBuff -= 0.5;
	                break;

	            case AuraGimmickCategory.Purple:
	                parameter.DefenseBuff += 0.5;
	                break;
	        }
	        return parameter;
	    }

	    /// <summary>
	    /// Only handles display. On every Green or Purple hit, the aura's effect is spawned on the
	    /// target, while the slice-in plays once. The result itself is not changed.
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
                        CreateSliceIn(AuraGimmickMaster.Category, PlayerType.Player, AuraGimmickMaster.SliceTitle, attacker.Character, true);
                    }
                    AuraGimmickSpawner.Instance.SpawnEffect(AuraGimmickMaster.EffectId, target);
                    break;

                case AuraGimmickCategory.Purple:
                    if (!IsInvokedEffect)
                    {
                        IsInvokedEffect = true;
                        ShowAuraEffect();
                        CreateSliceIn(AuraGimmickMaster.Category, PlayerType.Player, AuraGimmickMaster.SliceTitle, attacker.Character, false);
                    }
                    AuraGimmickSpawner.Instance.SpawnEffect(AuraGimmickMaster.EffectId, target);
                    break;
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
