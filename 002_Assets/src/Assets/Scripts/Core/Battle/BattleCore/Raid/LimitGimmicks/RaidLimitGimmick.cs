/*
 * Holds one concrete limit gimmick, chosen by the master's GimmickCategory, and forwards battle
 * calculation and turn events to it. When the master is null, ActivatingLimitGimmick stays null.
 * IsActivating and IsExecuting both check for null first, so a battle without a gimmick turns
 * every forwarded call into a no-op. Each turn coroutine starts the inner gimmick's coroutine on
 * the BattleManager instance and yields it, so the caller waits until the gimmick's turn handling
 * has finished.
 */
using Assets.Scripts.Core.Battle.BattleCore.LimitGimmicks;
using Burst.Shared.Dto.Battle.Core;
using Burst.Shared.Dto.Raid;
using System;
using System.Collections;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Battle.BattleCore.Raid.LimitGimmicks.AbnormalState;
using Assets.Scripts.Core.Battle.BattleCore.Raid.LimitGimmicks.ElementAttack;
using Assets.Scripts.Core.Battle.BattleCore.Raid.LimitGimmicks.DecrementHitPoint;

namespace Assets.Scripts.Core.Battle.BattleCore.Raid.LimitGimmicks
{
    /// <summary>
    /// 制限解除ギミック
    /// ステージギミックとは違うので、注意
    /// ステージギミックは、MonoBehaviorで各シーンごとに違うことをしている
    /// </summary>
    public class RaidLimitGimmick : global::Assets.Scripts.Core.Battle.BattleCore.LimitGimmicks.LimitGimmick
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="limitGimmickMaster">制限解除ギミック</param>
        /// <param name="bossConroller">ボスキャラクターコントローラー</param>
        /// <param name="currentMode">奥義オーバーブーストモードかどうか</param>
        /// <param name="currentGauge">UIに表示するパーセンテージ用。値が小さい方が、再発動までの時間短くなる</param>
        /// <param name="currentCastTurn">「奥義ゲージ」が0になり、発動状態となるまでのターン数を表す</param>
        public RaidLimitGimmick(RaidLimitGimmickMasterDto limitGimmickMaster, AbstractCharacterController bossConroller,
                                          Burst.Shared.Dto.Battle.Const.BattleConstBase.LimitGimmickModeType currentMode, int currentGauge, int currentCastTurn)
        {
            // A null master leaves no gimmick, so IsActivating stays false and all forwarding
            // methods skip their work.
            if (limitGimmickMaster != null)
            {
                ActivatingLimitGimmick = Create(limitGimmickMaster, bossConroller, currentMode, currentGauge, currentCastTurn);
            }
        }

        /// <summary>
        /// 制限解除アクティベートしているかどうか
        /// </summary>
        public override bool IsActivating => ActivatingLimitGimmick != null && ActivatingLimitGimmick.IsActivating;

        /// <summary>
        /// 制限解除エフェクトを実行中かどうか
        /// </summary>
        public override bool IsExecuting => ActivatingLimitGimmick != null && ActivatingLimitGimmick.IsExecuting;

        /// <summary>ギミックを生成する</summary>
        /// <param name="limitGimmickMaster">制限解除ギミック</param>
        /// <param name="bossConroller">ボスキャラクターコントローラー</param>
        /// <param name="currentMode">奥義オーバーブーストモードかどうか</param>
        /// <param name="currentGaugeValue">UIに表示するパーセンテージ用。値が小さい方が、再発動までの時間短くなる</param>
        /// <param name="currentCastTurn">「奥義ゲージ」が0になり、発動状態となるまでのターン数を表す</param>
        private static AbstractLimitGimmick Create(RaidLimitGimmickMasterDto limitGimmickMaster, AbstractCharacterController bossConroller,
                                                   Burst.Shared.Dto.Battle.Const.BattleConstBase.LimitGimmickModeType currentMode, int currentGaugeValue, int currentCastTurn)
        {
            // Each category maps to one concrete gimmick class, and all of them receive the same
            // boss, mode, gauge and cast-turn state.
            switch (limitGimmickMaster.GimmickCategory)
            {
                case Burst.Shared.Dto.Battle.Const.BattleConstBase.RaidLimitGimmickCategory.属性攻撃:
                    return new RaidLimitGimmickElementAttack(limitGimmickMaster, bossConroller, currentMode, currentGaugeValue, currentCastTurn);
                case Burst.Shared.Dto.Battle.Const.BattleConstBase.RaidLimitGimmickCategory.ステータス減算:
                    return new RaidLimitGimmickDecrementStatus(limitGimmickMaster, bossConroller, currentMode, currentGaugeValue, currentCastTurn);
                case Burst.Shared.Dto.Battle.Const.BattleConstBase.RaidLimitGimmickCategory.状態異常:
                    return new RaidLimitGimmickAbnormalState(limitGimmickMaster, bossConroller, currentMode, currentGaugeValue, currentCastTurn);
                default:
                    // An unknown category throws an ArgumentException that includes the category
                    // value, so a master with an unsupported category fails when this wrapper is
                    // constructed.
                    throw new ArgumentException("Bad Parameter:" + limitGimmickMaster.GimmickCategory);
            }
        }

        /// <summary>
        /// 計算用のアクションを実行します
        /// </summary>
        public override BattleArithmeticParameter ExecuteAttackCalculateAction(BattleArithmeticParameter parameter)
        {
            // The hook runs only while the gimmick is active and has set an action. It changes the
            // parameter in place, so the same instance is returned whether or not the hook ran.
            if (IsActivating && ActivatingLimitGimmick.AttackCalculateAction != null)
            {
                // For the element attack gimmick, this is where the Boost buff gets added to the
                // boss's defense or attack.
                ActivatingLimitGimmick.AttackCalculateAction(parameter);
            }
            return parameter;
        }

        /// <summary>
        /// 制限解除ギミックを実行します
        /// </summary>
        public override IEnumerator ExecuteChangePalyerTurn()
        {
            if (IsActivating)
            {
                // The inner coroutine is started on the BattleManager so it runs on that
                // MonoBehaviour. Yielding it makes this coroutine wait until the gimmick's
                // player-turn handling ends.
                yield return SingletonMonoBehaviour<BattleManager>.Instance.StartCoroutine(ActivatingLimitGimmick.OnChangePalyerTurn());
            }
        }

        /// <summary>
        /// 制限解除ギミックを実行します
        /// </summary>
        public override IEnumerator ExecuteDecrementCastTurn()
        {
            if (IsActivating)
            {
                // This step is skipped while the gimmick is inactive, so an inactive gimmick
                // receives no cast-turn event.
                yield return SingletonMonoBehaviour<BattleManager>.Instance.StartCoroutine(ActivatingLimitGimmick.OnDecrementCurrentCastTurn());
            }
        }

        /// <summary>
        /// 制限解除ギミックを実行します
        /// </summary>
        public override IEnumerator ExecuteChangeEnemyTurn()
        {
            if (IsActivating)
            {
                // This works the same way as the player-turn case, but for the switch to the enemy
                // turn.
                yield return SingletonMonoBehaviour<BattleManager>.Instance.StartCoroutine(ActivatingLimitGimmick.OnChangeEnemyTurn());
            }
        }
    }
}
