using System;
using Assets.Scripts.Components.Common;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;
using UniRx;
using UnityEngine;

namespace Assets.Scripts.Core.Battle.BattleCore.AuraGimmicks
{
    /// <summary>
    /// オーラギミック 回復
    /// </summary>
    internal class AuraHealHitPoint : AbstractAuraGimmick
    {
        #region Constructors
        /// <summary>
        /// Declares itself a defeat effect but does not override ExeucteDefeatEffect, so the base
        /// implementation decides what a defeat does.
        /// </summary>
        public AuraHealHitPoint(AuraGimmickMasterDto auraGimmickMaster, AbstractCharacterController targetCharacterController)
            : base(auraGimmickMaster, targetCharacterController) { }
        #endregion

        #region Properties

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
        #endregion

        #region Methods

        /// <summary>
        /// Throws, but the dispatcher never calls this because IsAttackCalculateEffectType is
        /// false.
        /// </summary>
        public override BattleArithmeticParameter ExeucteAttackCalculateEffect(BattleArithmeticParameter parameter)
        {
            throw new NotImplementedException();
        }

        public override AttackResultDto ExeucteAttackResultEffect(
            AbstractCharacterController attacker,
            AbstractCharacterController target,
            AttackResultDto result,
            bool isLastHit)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Never reached, because IsAddBurstPoint is false and OnAddBurstPoint checks that flag
        /// first.
        /// </summary>
        public override float AddBurstPoint(float burstPoint)
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
