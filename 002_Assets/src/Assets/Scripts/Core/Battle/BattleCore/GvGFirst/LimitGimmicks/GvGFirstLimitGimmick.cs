/*
 * Wraps at most one concrete limit gimmick for the first GvG round and forwards battle hooks to
 * it. The constructor builds that gimmick only when the master data is non-null. Every hook then
 * checks IsActivating, so with no master the attack calculation returns its input unchanged, the
 * turn coroutines end at once, and animation events are dropped. Turn coroutines are started on
 * the BattleManager singleton and awaited, which keeps the caller waiting until the inner
 * gimmick's coroutine finishes.
 */
using System;
using System.Collections;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Battle.BattleCore.GvGFirst.LimitGimmicks.ElementAttack;
using Assets.Scripts.Core.Battle.BattleCore.LimitGimmicks;
using Assets.Scripts.Core.Battle.BattleCore.Raid.LimitGimmicks.ElementAttack;
using Assets.Scripts.Core.Battle.BattleCore.Yielder;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;
using Burst.Shared.Dto.Raid;

namespace Assets.Scripts.Core.Battle.BattleCore.GvGFirst.LimitGimmicks
{
    public class GvGFirstLimitGimmick : LimitGimmick
    {
        public GvGFirstLimitGimmick(RaidLimitGimmickMasterDto limitGimmickMaster, AbstractCharacterController bossConroller, BattleConstBase.LimitGimmickModeType currentMode, int currentGauge, int currentCastTurn) 
        {
            if (limitGimmickMaster != null)
            {
                // Create receives the boss controller from the battle held by the BattleManager
                // singleton.
                ActivatingLimitGimmick = Create(limitGimmickMaster, SingletonMonoBehaviour<BattleManager>.Instance.Battle.EntityBossController, currentMode, currentGauge, currentCastTurn);
            }
        }

        public override bool IsActivating
        {
            get
            {
                return ActivatingLimitGimmick != null && ActivatingLimitGimmick.IsActivating;
            }
        }

        public override bool IsExecuting
        {
            get
            {
                return ActivatingLimitGimmick != null && ActivatingLimitGimmick.IsExecuting;
            }
        }

        /// <summary>
        /// Only the 属性攻撃 category maps to a class. Any other category throws an ArgumentException
        /// naming it, and that exception leaves the constructor.
        /// </summary>
        private static AbstractLimitGimmick Create(RaidLimitGimmickMasterDto limitGimmickMaster, AbstractCharacterController bossConroller, BattleConstBase.LimitGimmickModeType currentMode, int currentGaugeValue, int currentCastTurn)
        {
            switch (limitGimmickMaster.GimmickCategory)
            {
                case BattleConstBase.RaidLimitGimmickCategory.属性攻撃:
                    return new GvGFirstLimitGimmickElementAttack(limitGimmickMaster, bossConroller, currentMode, currentGaugeValue, currentCastTurn);
                default:
                    throw new ArgumentException("Bad Parameter:" + limitGimmickMaster.GimmickCategory);
            }
        }


        public override BattleArithmeticParameter ExecuteAttackCalculateAction(BattleArithmeticParameter parameter)
        {
            // The inner action works on the same parameter object, which is then returned. With no
            // action or no active gimmick, the parameter comes back untouched.
            if (IsActivating && ActivatingLimitGimmick.AttackCalculateAction != null)
            {
                ActivatingLimitGimmick.AttackCalculateAction(parameter);
            }
            return parameter;
        }

        public override IEnumerator ExecuteChangePalyerTurn()
        {
            if (IsActivating)
            {
                // IsActivating is read once at the start. A coroutine that has already started
                // runs to its end even if the flag turns false later.
                yield return SingletonMonoBehaviour<BattleManager>.Instance.StartCoroutine(ActivatingLimitGimmick.OnChangePalyerTurn());
            }
        }

        public override IEnumerator ExecuteDecrementCastTurn()
        {
            if (IsActivating)
            {
                yield return SingletonMonoBehaviour<BattleManager>.Instance.StartCoroutine(ActivatingLimitGimmick.OnDecrementCurrentCastTurn());
            }
        }

        public override IEnumerator ExecuteChangeEnemyTurn()
        {
            if (IsActivating)
            {
                yield return SingletonMonoBehaviour<BattleManager>.Instance.StartCoroutine(ActivatingLimitGimmick.OnChangeEnemyTurn());
            }
        }

        /// <summary>
        /// Animation events that arrive while no gimmick is active are ignored rather than
        /// forwarded.
        /// </summary>
        public override void OnLimitAttackExecuteAnimationEvent()
        {
            if (IsActivating)
            {
                ActivatingLimitGimmick.OnLimitAttackExecuteAnimationEvent();
            }
        }

        public override void OnLimitAttackEndAnimationEvent()
        {
            if (IsActivating)
            {
                ActivatingLimitGimmick.OnLimitAttackEndAnimationEvent();
            }
        }

        public override void OnLimitAttackEffectSeAnimationEvent()
        {
            if (IsActivating)
            {
                ActivatingLimitGimmick.OnLimitAttackEffectSeAnimationEvent();
            }
        }
    }
}
