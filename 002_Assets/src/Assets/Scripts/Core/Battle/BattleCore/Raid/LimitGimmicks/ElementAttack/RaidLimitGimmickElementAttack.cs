/*
 * Builds the raid boss's element attack limit gimmick. When it fires, it damages each living
 * player character, and in Boost mode it also strengthens the boss through a calculation hook. The
 * constructor sets AttackCalculateAction, which RaidLimitGimmick.ExecuteAttackCalculateAction runs
 * on battle calculation parameters while the gimmick is active. The hook adds BoostBuff to the
 * boss's defense on player turns and to its attack on enemy turns. Fire snapshots the living
 * players and calls Calculate for each one. Calculate fills a BattleArithmeticParameter from the
 * boss and the target, runs the shared arithmetic, applies barrier and perfect-defense states,
 * clears the result flags and attaches a death-or-knockback callback.
 */
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Battle.BattleCore.LimitGimmicks;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Battle.Core;
using Burst.Shared.Dto.Raid;
using System;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.Core.Battle.BattleCore.Raid.LimitGimmicks.ElementAttack
{
    /// <summary>
    /// 属性攻撃
    /// </summary>
    public class RaidLimitGimmickElementAttack : AbstractLimitGimmick
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="limitGimmickMaster">制限解除ギミック</param>
        /// <param name="bossConroller">ボスキャラクターコントローラー</param>
        /// <param name="currentMode">奥義オーバーブーストモードかどうか</param>
        /// <param name="currentGaugeValue">UIに表示するパーセンテージ用。値が小さい方が、再発動までの時間短くなる</param>
        /// <param name="currentCastTurn">「奥義ゲージ」が0になり、発動状態となるまでのターン数を表す</param>
        public RaidLimitGimmickElementAttack(RaidLimitGimmickMasterDto limitGimmickMaster, AbstractCharacterController bossConroller, Burst.Shared.Dto.Battle.Const.BattleConstBase.LimitGimmickModeType currentMode, int currentGaugeValue, int currentCastTurn) : base(limitGimmickMaster, bossConroller, currentMode, currentGaugeValue, currentCastTurn)
        {
            // The hook changes the parameter in place and returns nothing, so its effect lasts
            // only as long as the caller keeps using that same parameter object.
            AttackCalculateAction = parameter =>
            {
                // Outside Boost mode the hook does nothing, so Normal and Rest modes give the boss
                // no extra buff.
                if (CurrentMode != Burst.Shared.Dto.Battle.Const.BattleConstBase.LimitGimmickModeType.Boost)
                {
                    return;
                }

                // The turn owner decides which role the boss has in the exchange. On a player turn
                // the boss is the one being hit, so its defense is raised. On an enemy turn it is
                // the one attacking, so its attack is raised.
                if (BattleManager.Turn.IsPlayer.Value)
                {
                    // プレイヤーターンは、このキャラだけ防御バフを上げる
                    if (parameter.TargetDeckPosition == BossController.Character.DeckPosition)
                    {
                        // Worked example: with a target DefenseBuff of 0.1 and a BoostBuff of 0.2,
                        // the parameter leaves with 0.3.
                        parameter.DefenseBuff += BoostBuff;
                    }
                }
                else
                {
                    // 敵ターンは、このキャラだけ攻撃バフを上げる
                    if (parameter.DeckPosition == BossController.Character.DeckPosition)
                    {
                        // This matches on the attacker's DeckPosition instead of
                        // TargetDeckPosition, so only attacks made by the boss get the bonus.
                        parameter.AttackPowerBuff += BoostBuff;
                    }
                }
            };
        }

        /// <summary>制限攻撃エフェクトのポジション</summary>
        public override Vector3 LimitAttackEffectPosition => BattleConst.PlayerSidePositions[Burst.Shared.Common.AppCode.DeckPosition.Position5];
        
        /// <summary>
        /// 発動します
        /// </summary>
        protected override void Fire()
        {
            // Only the six listed element effect types deal damage. Any other effect type reaches
            // no case, and firing then does nothing.
            switch (LimitGimmickMaster.GimmickEffectType)
            {
                case Burst.Shared.Dto.Battle.Const.BattleConstBase.RaidLimitGimmickEffectType.火属性:
                case Burst.Shared.Dto.Battle.Const.BattleConstBase.RaidLimitGimmickEffectType.水属性:
                case Burst.Shared.Dto.Battle.Const.BattleConstBase.RaidLimitGimmickEffectType.木属性:
                case Burst.Shared.Dto.Battle.Const.BattleConstBase.RaidLimitGimmickEffectType.無属性:
                case Burst.Shared.Dto.Battle.Const.BattleConstBase.RaidLimitGimmickEffectType.光属性:
                case Burst.Shared.Dto.Battle.Const.BattleConstBase.RaidLimitGimmickEffectType.闇属性:
                    {
                        // ToArray takes a snapshot of who is alive before any damage is dealt, so
                        // a character killed earlier in the loop does not change which characters
                        // are visited.
                        var playerEnemies = BattleManager.Players.Where(x => x.Character.IsAlive.Value).ToArray();
                        for (var i = 0; i < playerEnemies.Length; i++)
                        {
                            // In Rest mode Calculate returns null, and that value goes to Damage
                            // unchanged.
                            var result = Calculate(playerEnemies[i]);
                            playerEnemies[i].CharacterMotion.Damage(result, Burst.Shared.Dto.Battle.Const.BattleConstBase.CharacterAttackType.通常攻撃);
                            // The long knockback motion plays for every target after Damage. This
                            // is separate from the DamageBackward or Died motion that the result's
                            // damage action plays.
                            playerEnemies[i].CharacterMotion.DamageLongBackward();
                        }
                        break;
                    }
            }
        }

        #region 計算

        /// <summary>ダメージ計算</summary>
        public sealed override Action<BattleArithmeticParameter> AttackCalculateAction { get; protected set; }

        /// <summary>計算に利用する攻撃モーションを取得する</summary>
        protected virtual AttackMotionBase GetAttackMotion => new AttackMotionBase
        {
            AttackCount = 1,
            HitCount = 1,
            IsRanged = true,
            DamagePercentage = CurrentMode == Burst.Shared.Dto.Battle.Const.BattleConstBase.LimitGimmickModeType.Boost ? LimitGimmickMaster.SuperLimitAttackEffectValue : LimitGimmickMaster.LimitAttackEffectValue
        };

        /// <summary>技のヒット回数</summary>
        public virtual int CurrentHitCount => 1;

        /// <summary>計算に利用する攻撃力を取得する</summary>
        protected virtual int AttackPower => BossController.Character.AttackPower.Get();

        /// <summary>計算に利用する攻撃バフを取得する</summary>
        protected virtual double AttackPowerBuff => CurrentMode == Burst.Shared.Dto.Battle.Const.BattleConstBase.LimitGimmickModeType.Boost ? BossController.Character.AttackPowerBuff + BoostBuff : BossController.Character.AttackPowerBuff;

        /// <summary>
        /// 制限攻撃
        /// ※計算前に現在ゲームに所持しているパラメーターをコチラに当てはめてください。
        /// </summary>
        private AttackResultDto Calculate(AbstractCharacterController target)
        {
            // Rest mode produces no attack result at all.
            if (CurrentMode == Burst.Shared.Dto.Battle.Const.BattleConstBase.LimitGimmickModeType.Rest)
            {
                return null;
            }

            // GetAttackMotion builds a new object on each access, so it is read once here. That
            // way the motion and its DamagePercentage in the parameter come from the same
            // instance.
            var attackMotion = GetAttackMotion;

            // 計算オブジェクト
            var defenseBuff = target.Character.DefenseBuff;

            // The boss is the attacker and the target supplies the defensive stats. Burst and
            // critical are fixed to false. AttackPowerBuff comes from the property, which already
            // adds BoostBuff in Boost mode.
            var parameter = new BattleArithmeticParameter
            {
                AttackerType = BossController.Character.PlayerType,
                DeckPosition = BossController.Character.DeckPosition,
                ElementType = BossController.Character.ElementType,
                AttackMotion = attackMotion,
                AttackPower = AttackPower,
                CurrentHitCount = CurrentHitCount,
                IsBurstAttack = false,
                DamagePercentage = attackMotion.DamagePercentage,
                IsCritical = false,
                AttackPowerBuff = AttackPowerBuff,
                AttackFrameCount = Time.frameCount,
                TargetDeckPosition = target.Character.DeckPosition,
                TargetElementType = target.Character.ElementType,
                TargetCurrentTotalDamage = target.CurrentTotalDamage,
                TargetDefense = target.Character.Defense.Get(),
                TargetMaxHitPoint = target.Character.MaxHitPoint.Get(),
                IsTargetDied = target.IsDied,
                IsTargetShieldBreak = target.Character.IsShieldBreak.Value,
                DefenseBuff = defenseBuff,
                IsGuard = target.IsGuard,
                ShieldBreakRate = target.Character.ShieldBreakRate,
                ComboCount = SingletonMonoBehaviour<BattleManager>.Instance.Combo.Count.Value,
                IsPlayerTurn = SingletonMonoBehaviour<BattleManager>.Instance.Turn.IsPlayer.Value,
            };

            // ダメージ計算結果
            var result = BattleArithmetic.GetAttackResultModel(parameter);
            // The element barrier is applied first and perfect defense second. Each one replaces
            // the result, so perfect defense sees the barrier-adjusted value.
            if (target.Character.HasAbnormalState(Burst.Shared.Dto.Battle.Const.BattleConstBase.CharacterAbnormalState.属性バリア))
            {
                result = target.Character.ExecuteElementBarrier(result, BossController);
            }
            if (target.Character.HasAbnormalState(Burst.Shared.Dto.Battle.Const.BattleConstBase.CharacterAbnormalState.絶対防御))
            {
                result = target.Character.ExecutePerfectDefense(result, target);
            }
            // These four flags are cleared after all adjustments. Whatever the arithmetic or the
            // defensive states set, the limit attack never reports guard, overkill, critical or
            // shield break.
            result.IsGuardShield = false;
            result.IsOverKill = false;
            result.IsCritical = false;
            result.IsShieldBreak = false;
            // The callback receives whether this damage killed the target. A killed target dies
            // credited to the boss, and a surviving one plays the short knockback.
            result.AddDamageAction(isDied =>
            {
                if (isDied)
                {
                    // Boost mode marks the kill as the max limit attack type, and every other mode
                    // marks it as the plain limit attack type.
                    var attackType = CurrentMode == Burst.Shared.Dto.Battle.Const.BattleConstBase.LimitGimmickModeType.Boost ? Burst.Shared.Dto.Battle.Const.BattleConstBase.CharacterAttackType.リミットアタックmax : Burst.Shared.Dto.Battle.Const.BattleConstBase.CharacterAttackType.リミットアタック;
                    target.CharacterMotion.Died(BossController, attackType, true);
                }
                else
                {
                    target.CharacterMotion.DamageBackward();
                }
            });

            return result;
        }

        #endregion
    }
}
