/*
 * Aura gimmick that changes the burst gauge. Green adds EffectValue to the gauge on each
 * attack-result call and scales positive burst gains by EffectValue percent. Purple only announces
 * itself on attack results and replaces each positive gain with EffectValue. Blue adds EffectValue
 * to the gauge on each defeat. The first trigger shows the aura effect and slice-in and sets
 * IsInvokedEffect, and the damage-calculation hook throws NotSupportedException.
 */
using Assets.Scripts.Components.Common;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;

namespace Assets.Scripts.Core.Battle.BattleCore.AuraGimmicks
{
    class AuraBurstGauge : AbstractAuraGimmick
    {
        public AuraBurstGauge(AuraGimmickMasterDto auraGimmickMaster ,AbstractCharacterController targetCharacterController)
            : base(auraGimmickMaster, targetCharacterController)
        {
        }

        public override bool IsAttackCalculateEffectType
        {
            get { return false; }
        }

        /// <summary>
        /// Matches the categories handled by ExeucteAttackResultEffect and AddBurstPoint.
        /// </summary>
        public override bool IsAttackResultEffectType
        {
            get { return AuraGimmickMaster.Category == BattleConstBase.AuraGimmickCategory.Green 
                || AuraGimmickMaster.Category == BattleConstBase.AuraGimmickCategory.Purple; }
        }

        public override bool IsDefeatEffectType
        {
            get { return AuraGimmickMaster.Category == BattleConstBase.AuraGimmickCategory.Blue; }
        }

        public override bool IsAddBurstPoint
        {
            get { return AuraGimmickMaster.Category == BattleConstBase.AuraGimmickCategory.Green || AuraGimmickMaster.Category == BattleConstBase.AuraGimmickCategory.Purple; }
        }

        public override BattleArithmeticParameter ExeucteAttackCalculateEffect(BattleArithmeticParameter parameter)
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// The result is never changed; it is returned as passed in. Green adds to the gauge on
        /// every call, not just the first.
        /// </summary>
        public override AttackResultDto ExeucteAttackResultEffect(AbstractCharacterController attacker, AbstractCharacterController target, AttackResultDto result , bool isLastHit)
        {
            switch (AuraGimmickMaster.Category)
            {
                case BattleConstBase.AuraGimmickCategory.Green :
                    
                    if (!IsInvokedEffect)
                    {
                        //表示
                        IsInvokedEffect = true;
                        ShowAuraEffect();
                        CreateSliceIn(AuraGimmickMaster.Category, BattleConstBase.PlayerType.Player, AuraGimmickMaster.SliceTitle, attacker.Character, true);
                    }

                    //バーストポイントを回復する
                    Assets.Scripts.Components.Common.SingletonMonoBehaviour<BattleManager>.Instance.BurstAttackState.BurstGauge.AddBurstPoint(AuraGimmickMaster.EffectValue);
                    break;
                case BattleConstBase.AuraGimmickCategory.Purple:
                    
                    if (!IsInvokedEffect)
                    {
                        //表示
                        IsInvokedEffect = true;
                        ShowAuraEffect();
                        CreateSliceIn(AuraGimmickMaster.Category, BattleConstBase.PlayerType.Player, AuraGimmickMaster.SliceTitle, attacker.Character, false);
                    }
                    
                    break; 
            }

            return result;
        }

        public override void ExeucteDefeatEffect(AbstractCharacterController attacker, AbstractCharacterController target)
        {
            switch (AuraGimmickMaster.Category)
            {
                case BattleConstBase.AuraGimmickCategory.Blue:
                    
                    if (!IsInvokedEffect)
                    {
                        //表示
                        IsInvokedEffect = true;
                        ShowAuraEffect();
                        CreateSliceIn(AuraGimmickMaster.Category, BattleConstBase.PlayerType.Player, AuraGimmickMaster.SliceTitle, attacker.Character, true);
                    }

                    // The gauge grows on every defeat, while the slice-in appears only on the
                    // first.
                    Assets.Scripts.Components.Common.SingletonMonoBehaviour<BattleManager>.Instance.BurstAttackState.BurstGauge.AddBurstPoint(AuraGimmickMaster.EffectValue);
                    break;
            }
        }

        public override float AddBurstPoint(float burstPoint)
        {
            // Other categories return burstPoint unchanged.
            switch (AuraGimmickMaster.Category)
            {
                case BattleConstBase.AuraGimmickCategory.Green:
                    if (burstPoint > 0)
                    {
                        // Example: EffectValue 20 and burstPoint 50 give 50 + 20 * 50 / 100 = 60.
                        // Zero or negative points pass through unchanged.
                        burstPoint += AuraGimmickMaster.EffectValue * burstPoint / 100.0f;
                    }
                    break;
                case BattleConstBase.AuraGimmickCategory.Purple:
                    if (burstPoint > 0)
                    {
                        // Any positive gain becomes exactly EffectValue; with EffectValue 30, both
                        // 5 and 500 become 30. Zero or negative points pass through unchanged.
                        burstPoint = AuraGimmickMaster.EffectValue;
                    }
                    break;
            }

            return burstPoint;
        }
    }
}
