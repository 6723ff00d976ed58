/*
 * Keeps the burst gauge, a reactive value clamped to 0–100, and raises it from battle events. Each
 * bonus method turns an event into points, using its base rate, or that rate times addOnRate when
 * addOnRate is non-zero. The points then go to AddBurstPoint, which rounds them to one decimal,
 * lets the aura gimmick adjust the amount and clamps the total. Hit bonuses grow with the
 * logarithm of a running hit count and scale with the number of dead players. IsMaxBurstGauge
 * follows BurstPoint and turns true at 100.
 */
using System;
using System.Linq;
using Assets.Scripts.Components.Common;
using UniRx;
using UnityEngine;

namespace Assets.Scripts.Core.Battle.BattleCore
{
    public class BurstGauge
    {
        #region Consts

        /// <summary>キルボーナス倍率</summary>
        private const int KillBonusRate = 15;

        /// <summary>シールドブレイクボーナス倍率</summary>
        private const int ShieldBreakBonusRate = 15;

        /// <summary>クリティカルヒットボーナス倍率</summary>
        private const int CriticalBonusRate = 1;

        /// <summary>オーバーキルボーナス倍率</summary>
        private const int OverKillBonusRate = 1;

        /// <summary>弱点属性ヒットボーナス倍率</summary>
        private const int ElementBonusRate = 1;

        #endregion

        /// <summary>バーストポイント</summary>
        protected readonly IReactiveProperty<float> _burstPoint;

        /// <summary>バーストポイント</summary>
        public readonly IReadOnlyReactiveProperty<float> BurstPoint;

        /// <summary>バーストゲージMAXかどうか</summary>
        public readonly IReadOnlyReactiveProperty<bool> IsMaxBurstGauge;

        /// <summary>死亡したキャラクター数による補正値</summary>
        private static int PlayerDeadCountBonus =>
            // 死亡しているキャラクターの数 + 自分
            SingletonMonoBehaviour<BattleManager>.Instance.Players.Count(x => x.Character.IsAlive.Value == false) + 1;

        #region Foundation

        public BurstGauge()
        {
            _burstPoint = new ReactiveProperty<float>(0f);
            BurstPoint = _burstPoint.ToReadOnlyReactiveProperty();
            // Follows BurstPoint on every change; because both setters clamp at 100, it is true
            // only when the gauge is exactly full.
            IsMaxBurstGauge = BurstPoint.Select(x => x >= 100f).ToReadOnlyReactiveProperty();
        }

        #endregion

        #region Property

        /// <summary>
        /// Hitのログ。
        /// 初期値がゼロなので、スタートは悪くなる。
        /// </summary>
        private double HitLog { get; set; }

        /// <summary>
        /// Hitの回数。
        /// </summary>
        private int HitCount { get; set; }

        /// <summary>増加させていいかどうか</summary>
        private bool CanIncrement =>
            SingletonMonoBehaviour<BattleManager>.Instance.Turn.IsPlayer.Value;

        #endregion

        /// <summary>
        /// リセットする。
        /// </summary>
        public void Initialize(float burstPoint = 0f)
        {
            // Goes through SetBurstPoint, so the starting value is clamped but neither rounded nor
            // passed to the aura gimmick; the hit count restarts, so the next hit again yields 0.
            SetBurstPoint(burstPoint);
            HitCount = 0;
            HitLog = 0.0f;
        }

        /// <summary>
        /// ヒットボーナスを増加させる。
        /// スキルならばアドオンを与える。
        /// </summary>
        /// <param name="addOnRate">アドオン係数</param>
        public void IncrementHitCountBonus(float addOnRate = 0f)
        {
            // Hit, element, kill, shield-break, critical and overkill bonuses apply only while
            // Turn.IsPlayer is true.
            if (CanIncrement == false) return;

            HitCount++;

            if (Mathf.Approximately(addOnRate, 0f))
            {
                // Example: the first hit gives ln 1 / 3 = 0, and ten hits give 2.30 / 3, rounded
                // to 0.8.
                HitLog = Math.Round((Math.Log(HitCount) / 3), 1);
            }
            else
            {
                // Example: addOnRate 2 with ten hits gives 2 × 2.30 / 3, rounded to 1.5.
                HitLog = Math.Round((addOnRate * Math.Log(HitCount) / 3), 1);
            }

            // The bonus is multiplied by dead players plus one: with two dead, 0.8 becomes 2.4
            // points.
            AddBurstPoint((float)(HitLog * PlayerDeadCountBonus));
        }

        /// <summary>
        /// 属性ボーナスを増加させる。
        /// スキルならばアドオンを与える。
        /// </summary>
        /// <param name="addOnRate">アドオン係数</param>
        public void IncrementElementBonus(float addOnRate = 0f)
        {
            if (CanIncrement == false) return;

            // An addOnRate that Mathf.Approximately treats as zero selects the base rate rather
            // than a zero bonus.
            var elementBonusPoint = Mathf.Approximately(addOnRate, 0f) ? ElementBonusRate : addOnRate * ElementBonusRate;

            AddBurstPoint(elementBonusPoint);
        }

        /// <summary>
        /// キルボーナスを増加させる。
        /// スキルならばアドオンを与える。
        /// </summary>
        /// <param name="addOnRate">アドオン係数</param>
        public void IncrementKillBonus(float addOnRate = 0f)
        {
            if (CanIncrement == false) return;

            // Example: addOnRate 1.5 gives 1.5 × 15 = 22.5 points, while 0 gives the base 15.
            var killBonusPoint = Mathf.Approximately(addOnRate, 0f) ? KillBonusRate : addOnRate * KillBonusRate;

            AddBurstPoint(killBonusPoint);
        }

        /// <summary>
        /// シールドブレイクボーナスを増加させる。
        /// スキルならばアドオンを与える。
        /// </summary>
        /// <param name="addOnRate">アドオン係数</param>
        public void IncrementShieldBreakBonus(float addOnRate = 0f)
        {
            if (CanIncrement == false) return;

            var shieldBreakBonusPoint = Mathf.Approximately(addOnRate, 0f) ? ShieldBreakBonusRate : addOnRate * ShieldBreakBonusRate;

            AddBurstPoint(shieldBreakBonusPoint);
        }

        /// <summary>
        /// クリティカルボーナスを増加させる。
        /// スキルならばアドオンを与える。
        /// </summary>
        /// <param name="addOnRate">アドオン係数</param>
        public void IncrementCriticalBonus(float addOnRate = 0f)
        {
            if (CanIncrement == false) return;

            var criticalBonusPoint = Mathf.Approximately(addOnRate, 0f) ? CriticalBonusRate : addOnRate * CriticalBonusRate;

            AddBurstPoint(criticalBonusPoint);
        }

        /// <summary>
        /// オーバーキルボーナスを増加させる。
        /// スキルならばアドオンを与える。
        /// </summary>
        /// <param name="addOnRate">アドオン係数</param>
        public void IncrementOverKillBonus(float addOnRate = 0f)
        {
            if (CanIncrement == false) return;

            var overKillBonusPoint = Mathf.Approximately(addOnRate, 0f) ? OverKillBonusRate : addOnRate * OverKillBonusRate;

            AddBurstPoint(overKillBonusPoint);
        }

        /// <summary>
        /// コンボボーナスを増加させる。
        /// スキルならばアドオンを与える。
        /// </summary>
        /// <param name="combo">コンボ数</param>
        /// <param name="addOnRate">アドオン係数</param>
        public void IncrementComboBonus(int combo, float addOnRate = 0f)
        {
            // This bonus has no Turn.IsPlayer check, so it adds points whenever it is called.
            float comboBonusPoint;

            // Combos of 10 or less add nothing; over 100 falls through to the top value 1.
            if (combo <= 10) return;

            if (11 <= combo && combo <= 30)
            {
                comboBonusPoint = 0.1f;
            }
            else if (31 <= combo && combo <= 50)
            {
                comboBonusPoint = 0.3f;
            }
            else if (51 <= combo && combo <= 75)
            {
                comboBonusPoint = 0.5f;
            }
            else if (76 <= combo && combo <= 100)
            {
                comboBonusPoint = 0.8f;
            }
            else
            {
                comboBonusPoint = 1;
            }

            // Example: combo 60 falls in 51–75 for 0.5, and addOnRate 2 makes that 1.0.
            comboBonusPoint = Mathf.Approximately(addOnRate, 0f) ? comboBonusPoint : addOnRate * comboBonusPoint;

            AddBurstPoint(comboBonusPoint);
        }

        /// <summary>
        /// バーストポイントを増やす
        /// </summary>
        /// <param name="addBurstPoint">増加量</param>
        public virtual void AddBurstPoint(float addBurstPoint)
        {
            // Rounding comes before the aura gimmick, and whatever the gimmick returns is applied
            // without further rounding.
            addBurstPoint = (float)Math.Round(addBurstPoint, 1);

            addBurstPoint = SingletonMonoBehaviour<BattleManager>.Instance.AuraGimmick.OnAddBurstPoint(addBurstPoint);

            // The total is clamped: 95 + 15 ends at 100 and 3 − 5 ends at 0, so negative amounts
            // cannot take the gauge below zero.
            if (_burstPoint.Value + addBurstPoint <= 0)
            {
                _burstPoint.Value = 0f;
            }
            else if (_burstPoint.Value + addBurstPoint >= 100f)
            {
                _burstPoint.Value = 100f;
            }
            else
            {
                _burstPoint.Value += addBurstPoint;
            }
        }

        /// <summary>
        /// バーストポイントを設定します。
        /// </summary>
        /// <param name="burstPoint">バーストポイント</param>
        public void SetBurstPoint(float burstPoint)
        {
            // Uses the same 0–100 clamp as AddBurstPoint, without rounding or the aura gimmick:
            // 120 becomes 100 and 42.37 is kept as is.
            if (burstPoint <= 0)
            {
                _burstPoint.Value = 0f;
            }
            else if(burstPoint >= 100f)
            {
                _burstPoint.Value = 100f;
            }
            else
            {
                _burstPoint.Value = burstPoint;
            }
        }

    }
}
