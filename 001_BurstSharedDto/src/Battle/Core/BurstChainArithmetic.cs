/*
 * Turns a burst chain's roll count and the attackers' total power into one attack result per
 * target. The damage is the roll count times 15 times the natural log of the total power, negated
 * so it reads as a negative effect, and then split evenly across the targets. The method is static
 * and keeps no state between calls.
 */
using System;
using System.Linq;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;

namespace Burst.Shared.Dto.Battle.Core
{
    /// <summary>
    /// バーストチェイン計算ロジッククラス
    /// </summary>
    public class BurstChainArithmetic
    {
        #region Private

        /// <summary>
        /// ダメージ割合数値 15%
        /// </summary>
        private const int DamagePercentage = 15;

        #endregion Private

        /// <summary>
        /// ターゲットキャラ群の攻撃計算結果を取得
        /// </summary>
        /// <param name="rollCount">ロール回数</param>
        /// <param name="totalBaseAttackPower">攻撃キャラ群の合計攻撃ポイント</param>
        /// <param name="attackerType">攻撃側のプレイヤーの種別</param>
        /// <param name="targetDeckPositions">対象キャラクターインデックス</param>
        public static AttackResultDto[] GetAttackResultModel(
            int rollCount,
            int totalBaseAttackPower,
            BattleConstBase.PlayerType attackerType,
            DeckPosition[] targetDeckPositions
            )
        {
            // ダメージ量 = ロール回数 * 15% * log(攻撃キャラ群の合計攻撃ポイント) * -1
            var damage = rollCount * DamagePercentage * Math.Log(totalBaseAttackPower) * (-1);

            // Every result uses DeckPosition.Position1 and counts one attack and one hit, whatever
            // the target. The cast binds before the division, so the double is truncated first.
            // For example, 2 rolls with power 1000 gives -207.23, which becomes -207, and with 2
            // targets each one gets -103. An empty target array returns an empty array without
            // dividing. A total power of 1 gives 0, and a total power of 0 or less gives a
            // non-finite log.
            return targetDeckPositions.Select(x => new AttackResultDto(
                    deckPosition: DeckPosition.Position1,
                    attackerType: attackerType,
                    attackCount: 1,
                    hitCount: 1
                )
                {
                    // ダメージ量 / 現在の生存したキャラ数
                    EffectPoint = (int)damage / targetDeckPositions.Length,
                    // ターゲットインデックス
                    TargetDeckPosition = x,
                }).ToArray();
        }
    }
}
