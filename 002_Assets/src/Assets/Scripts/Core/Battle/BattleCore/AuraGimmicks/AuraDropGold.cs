/*
 * Scales a defeated character's gold drop rate by EffectValue percent, capped at 100, for Blue and
 * Red auras. The per-position dictionary makes the change happen at most once for each deck
 * position. IsInvokedEffect plays the aura effect and slice-in only on the first defeat.
 */
using System;
using System.Collections.Generic;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Core;
using static Burst.Shared.Dto.Battle.Const.BattleConstBase;

namespace Assets.Scripts.Core.Battle.BattleCore.AuraGimmicks
{
	/// <summary>
	/// ゴールドドロップ率増加
	/// </summary>
	class AuraDropGold : AbstractAuraGimmick
	{
        /// <summary>
        /// 効果発動したプレイヤーかどうかの判定用
        /// </summary>
        private readonly Dictionary<DeckPosition, bool> _effectResults = new Dictionary<DeckPosition, bool>();

        public AuraDropGold(AuraGimmickMasterDto auraGimmickMaster, AbstractCharacterController targetCharacterController)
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
	        get { return false; }
	    }

	    public override bool IsDefeatEffectType
	    {
            get { return true; }
	    }

        public override bool IsAddBurstPoint
        {
            get { return false; }
        }

        public override BattleArithmeticParameter ExeucteAttackCalculateEffect(BattleArithmeticParameter parameter)
        {
            throw new NotImplementedException();
        }

        public override AttackResultDto ExeucteAttackResultEffect(AbstractCharacterController attacker, AbstractCharacterController target, AttackResultDto result, bool isLastHit)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Blue and Red run the same scaling and differ only in the final slice-in argument. Only
        /// the defeated target is changed; other categories do nothing.
        /// </summary>
        public override void ExeucteDefeatEffect(AbstractCharacterController attacker, AbstractCharacterController target)
        {
            switch (AuraGimmickMaster.Category)
            {
                case AuraGimmickCategory.Blue:

                    if (!IsInvokedEffect)
                    {
                        IsInvokedEffect = true;
                        ShowAuraEffect();
                        CreateSliceIn(AuraGimmickMaster.Category, PlayerType.Player, AuraGimmickMaster.SliceTitle, attacker.Character, true);
                    }
                    
                    if (!_effectResults.ContainsKey(target.Character.DeckPosition))
                    {
                        // EffectValue is cast to int first, then the rate is scaled as a
                        // percentage and capped at 100. For example, rate 40 with EffectValue 150
                        // gives 60, while rate 80 gives 120 and is stored as 100.
                        var goldDropRate = target.Character.GoldDropRate * (int)AuraGimmickMaster.EffectValue / 100;
                        target.Character.GoldDropRate = goldDropRate < 100 ? goldDropRate : 100;
                        _effectResults[target.Character.DeckPosition] = true;
                    }
                    break;

                case AuraGimmickCategory.Red:

                    if (!IsInvokedEffect)
                    {
                        IsInvokedEffect = true;
                        ShowAuraEffect();
                        CreateSliceIn(AuraGimmickMaster.Category, PlayerType.Player, AuraGimmickMaster.SliceTitle, attacker.Character, false);
                    }

                    if (!_effectResults.ContainsKey(target.Character.DeckPosition))
                    {
                        var goldDropRate = target.Character.GoldDropRate * (int)AuraGimmickMaster.EffectValue / 100;
                        target.Character.GoldDropRate = goldDropRate < 100 ? goldDropRate : 100;
                        _effectResults[target.Character.DeckPosition] = true;
                    }
                    break;
            }
        }

        public override float AddBurstPoint(float burstPoint)
        {
            throw new System.NotImplementedException();
        }

        #endregion
	}
}
