/*
 * Element-attack limit gimmick for the first GvG round, built on the raid version. Its power and
 * buff are totals over the living characters in BattleManager.Enemies. Its hit count and damage
 * percentage switch between normal and super values depending on whether the mode is Boost. The
 * boss animation drives the attack: each execute event counts a hit and fires, the end event
 * closes whichever limit animation is playing and clears the count, and the sound event plays the
 * SE id set in the GvG first API model.
 */
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Battle.BattleCore.LimitGimmicks;
using Assets.Scripts.Core.Battle.BattleCore.Raid.LimitGimmicks.ElementAttack;
using Assets.Scripts.Core.Battle.BattleCore.Yielder;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;
using Burst.Shared.Dto.Raid;
using UniRx;
using UnityEngine;

namespace Assets.Scripts.Core.Battle.BattleCore.GvGFirst.LimitGimmicks.ElementAttack
{
    public class GvGFirstLimitGimmickElementAttack : RaidLimitGimmickElementAttack
    {
        public GvGFirstLimitGimmickElementAttack(RaidLimitGimmickMasterDto limitGimmickMaster, AbstractCharacterController bossConroller, BattleConstBase.LimitGimmickModeType currentMode, int currentGaugeValue, int currentCastTurn) 
            : base(limitGimmickMaster, bossConroller, currentMode, currentGaugeValue, currentCastTurn)
        {
        }

        public override bool IsActivating { get { return true; } }

        protected override bool CanDecrementCurrentCastTurn
        {
            get { return CurrentMode != BattleConstBase.LimitGimmickModeType.Rest; }
        }

        public override int CurrentHitCount { get { return _currentHitCount; } }

        /// <summary>
        /// Hit counter for the current limit attack. It rises by one on each execute animation
        /// event and is set back to 0 by the end event.
        /// </summary>
        private int _currentHitCount { get; set; }

        /// <summary>
        /// Dead characters are left out of the sum; for example, living attack powers of 100 and
        /// 150 plus one dead character give 250.
        /// </summary>
        protected override int AttackPower
        {
            //プレイヤーの攻撃補正値を集計して、その値を使用する
            get { return BattleManager.Enemies.Where(x => x.Character.IsAlive.Value).Sum(x => x.Character.AttackPower.Get()); }
        }


        protected override double AttackPowerBuff
        {
            get
            {
                //プレイヤーの攻撃補正値を集計して、その値を使用する
                var result = BattleManager.Enemies.Where(x => x.Character.IsAlive.Value).Sum(x => x.Character.AttackPowerBuff);
                // Buffs of 0.1 and 0.2 sum to 0.3, and Boost mode adds BoostBuff on top of that
                // total.
                return CurrentMode == BattleConstBase.LimitGimmickModeType.Boost ? result + BoostBuff : result;
            }
        }

        protected override AttackMotionBase GetAttackMotion
        {
            get
            {
                // A new motion is built on every read, so a mode change between reads takes effect
                // immediately.
                return new AttackMotionBase
                {
                    AttackCount = 1,
                    HitCount = CurrentMode == BattleConstBase.LimitGimmickModeType.Boost ? SingletonMonoBehaviour<BattleDataHolder>.Instance.BattleApiModel.GvGFirstApiModel.SuperLimitHitCount : SingletonMonoBehaviour<BattleDataHolder>.Instance.BattleApiModel.GvGFirstApiModel.LimitHitCount,
                    IsRanged = true,
                    DamagePercentage = CurrentMode == BattleConstBase.LimitGimmickModeType.Boost ? LimitGimmickMaster.SuperLimitAttackEffectValue : LimitGimmickMaster.LimitAttackEffectValue,
                };
            }
        }

        protected override void ExecuteLimitAnimation()
        {
            if (CurrentMode == BattleConstBase.LimitGimmickModeType.Boost)
            {
                BattleManager.Battle.EntityBossController.CharacterAnimation.SuperLimitAttackStart();
                return;
            }

            BattleManager.Battle.EntityBossController.CharacterAnimation.LimitAttackStart();
        }

        private void IncrementCurrentHitCount()
        {
            _currentHitCount++;
        }
        private void ResetCurrentHitCount()
        {
            _currentHitCount = 0;
        }

        public override void OnLimitAttackExecuteAnimationEvent()
        {
            IncrementCurrentHitCount();
            // The count is raised before Fire, so the fire step already sees the hit it belongs
            // to.
            Fire();
        }

        public override void OnLimitAttackEndAnimationEvent()
        {
            if(BattleManager.Battle.EntityBossController.CharacterAnimation.IsLimitAttack)
            {
                BattleManager.Battle.EntityBossController.CharacterAnimation.LimitAttackEnd();
            }
            else if(BattleManager.Battle.EntityBossController.CharacterAnimation.IsSuperLimitAttack)
            {
                BattleManager.Battle.EntityBossController.CharacterAnimation.SuperLimitAttackEnd();
            }
            // IsCompletedBoostAttack is set at the end of every limit attack, in either mode, and
            // the counter is cleared for the next attack.
            IsCompletedBoostAttack = true;
            ResetCurrentHitCount();
        }

        public override void OnLimitAttackEffectSeAnimationEvent()
        {
            SingletonMonoBehaviour<BattleSoundEffectManager>.Instance.PlayBurstAttackSe(SingletonMonoBehaviour<BattleDataHolder>.Instance.BattleApiModel.GvGFirstApiModel.LimitAttackSoundEffectId);
        }
    }
}
