/*
 * Restores hit points through defeat events, as the HP counterpart of AuraHealAbnormalState. Its
 * flags make AuraGimmick route only defeats here. The first trigger plays the aura display, and
 * each character reached is marked in EffectResultDictionary so it is not healed twice.
 */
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
        /// A defeat effect: see ExeucteDefeatEffect.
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
        /// Blue heals every living player and Red every living enemy by EffectValue percent of its
        /// max HP, each deck position once per aura; other categories do nothing.
        /// </summary>
        public override void ExeucteDefeatEffect(AbstractCharacterController attacker, AbstractCharacterController target)
        {
            AbstractCharacterController[] characters;
            // The side to heal is chosen here. Categories other than Blue and Red return before
            // IsInvokedEffect is touched, so such an aura never counts as triggered.
            switch (AuraGimmickMaster.Category)
            {
                case BattleConstBase.AuraGimmickCategory.Blue:
                    characters = SingletonMonoBehaviour<BattleManager>.Instance.Players;
                    break;
                case BattleConstBase.AuraGimmickCategory.Red:
                    characters = SingletonMonoBehaviour<BattleManager>.Instance.Enemies;
                    break;
                default:
                    return;
            }

            // On the first trigger only, the aura is marked as triggered and the display is shown;
            // the slice-in's last argument is true only for Blue.
            if (!IsInvokedEffect)
            {
                IsInvokedEffect = true;
                ShowAuraEffect();
                CreateSliceIn(AuraGimmickMaster.Category, BattleConstBase.PlayerType.Player, AuraGimmickMaster.SliceTitle, attacker.Character, AuraGimmickMaster.Category == BattleConstBase.AuraGimmickCategory.Blue);
            }

            foreach (var character in characters)
            {
                // Dead characters are filtered inside the loop, so a character that is dead at
                // this defeat stays unmarked in EffectResultDictionary.
                if (!character.Character.IsAlive.Value || EffectResultDictionary[character.Character.DeckPosition]) continue;

                EffectResultDictionary[character.Character.DeckPosition] = true;
                // The heal is max HP times EffectValue over 100, truncated by the int cast; for
                // example, max HP 1234 with EffectValue 10 adds 123. The out value of AddHitPoint
                // is discarded.
                character.Character.AddHitPoint((int)(character.Character.MaxHitPoint.Get() * AuraGimmickMaster.EffectValue / 100), out _);
                // Unlike in AuraHealAbnormalState, the effect is spawned on each healed character.
                SingletonMonoBehaviour<AuraGimmickSpawner>.Instance.SpawnEffect(AuraGimmickMaster.EffectId, character);
            }
        }

        public override float AddBurstPoint(float burstPoint)
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
