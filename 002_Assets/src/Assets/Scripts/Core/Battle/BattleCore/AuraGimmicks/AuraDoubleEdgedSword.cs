/*
 * Sends part of the damage dealt in an attack back to the attacker, as healing for Green and as HP
 * loss for Purple. Damage is summed per attacker and per attack across hits in _damagePoints. On
 * the hit flagged as last, the total is paid out and its entry is cleared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;
using UniRx;
using Object = UnityEngine.Object;

namespace Assets.Scripts.Core.Battle.BattleCore.AuraGimmicks
{
    /// <summary>
    /// 与えたダメージを返すオーラ
    /// </summary>
    class AuraDoubleEdgedSword : AbstractAuraGimmick
    {
        /// <summary>
        /// ダメージ蓄積データ
        /// </summary>
        private readonly Dictionary<DeckPosition, Dictionary<int, int>> _damagePoints =
            new Dictionary<DeckPosition, Dictionary<int, int>>()
            {
                {DeckPosition.Position1, new Dictionary<int, int>()},
                {DeckPosition.Position2, new Dictionary<int, int>()},
                {DeckPosition.Position3, new Dictionary<int, int>()},
                {DeckPosition.Position4, new Dictionary<int, int>()},
                {DeckPosition.Position5, new Dictionary<int, int>()}
            };

        public AuraDoubleEdgedSword(AuraGimmickMasterDto auraGimmickMaster, AbstractCharacterController targetCharacterController)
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
        /// Adds up the damage each attacker deals to the aura's target per attack, and on the last
        /// hit returns EffectValue percent of it to the attacker: Green heals the attacker by it,
        /// Purple takes it from the attacker's HP, leaving at least 1.
        /// </summary>
        public override AttackResultDto ExeucteAttackResultEffect(AbstractCharacterController attacker, AbstractCharacterController target, AttackResultDto result, bool isLastHit)
        {
            // Other categories return here, so they never show the slice-in or record damage.
            if (AuraGimmickMaster.Category != BattleConstBase.AuraGimmickCategory.Green
                && AuraGimmickMaster.Category != BattleConstBase.AuraGimmickCategory.Purple)
            {
                return result;
            }

            if (!IsInvokedEffect)
            {
                IsInvokedEffect = true;
                ShowAuraEffect();
                CreateSliceIn(AuraGimmickMaster.Category, BattleConstBase.PlayerType.Player, AuraGimmickMaster.SliceTitle, attacker.Character, AuraGimmickMaster.Category == BattleConstBase.AuraGimmickCategory.Green);
            }

            var damagePoints = _damagePoints[attacker.Character.DeckPosition];
            int damagePoint;
            // On the first hit of an attack, TryGetValue leaves damagePoint at 0, so the sum
            // starts from zero.
            damagePoints.TryGetValue(result.AttackCount, out damagePoint);
            // EffectPoint is negative for damage.
            damagePoints[result.AttackCount] = damagePoint - result.EffectPoint;

            if (!isLastHit)
            {
                return result;
            }

            // For example, hits with EffectPoint -300 and -200 sum to 500; with EffectValue 20,
            // returnPoint is 100.
            var returnPoint = (int)(damagePoints[result.AttackCount] * AuraGimmickMaster.EffectValue / 100);
            // Removing the entry stops a later attack with the same AttackCount from adding onto
            // this total.
            damagePoints.Remove(result.AttackCount);
            if (AuraGimmickMaster.Category == BattleConstBase.AuraGimmickCategory.Purple)
            {
                // Purple turns the amount into a loss of at most HitPoint - 1. With HitPoint 60
                // and 100 to return, the attacker loses 59 and is left with 1.
                returnPoint = -Math.Min(returnPoint, attacker.Character.HitPoint - 1);
            }

            attacker.Character.AddHitPoint(returnPoint, out _);
            Assets.Scripts.Components.Common.SingletonMonoBehaviour<AuraGimmickSpawner>.Instance.SpawnEffect(AuraGimmickMaster.EffectId, attacker);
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
