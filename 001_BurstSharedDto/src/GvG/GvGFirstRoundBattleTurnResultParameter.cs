/*
 * Holds the values a client posts after one turn of a first-round GvG battle: which battle and
 * turn, whether it goes on, per-position enemy damage and revive flags, both character arrays,
 * reward counts, gimmick cast turns and extra total damage. TokenProperties flattens the
 * dictionaries and arrays into strings, each sorted by position. It returns them with the scalar
 * fields as a positional array. No ToString override is defined, so formatting the object itself
 * gives only its type name.
 */
using static Burst.Shared.Common.AppCode;
using System.Collections.Generic;
using Burst.Shared.Dto.Battle.Core;
using System.Linq;

namespace Burst.Shared.Dto.GvG
{
    public class GvGFirstRoundBattleTurnResultParameter : IPostParameter
    {
        /// <summary>
        /// 1バトルID
        /// </summary>
        public long FirstBattleId { get; set; }

        /// <summary>
        /// ターン数
        /// </summary>
        public int TurnCount { get; set; }

        /// <summary>
        /// バトルを継続するなら真
        /// </summary>
        public bool IsContinued { get; set; }

        /// <summary>
        /// 敵が受けたダメージ
        /// </summary>
        public Dictionary<DeckPosition, int> EnemyMinusHitPoints { get; set; }

        /// <summary>
        /// 敵が蘇るかどうか
        /// </summary>
        public Dictionary<DeckPosition, bool> EnemyRevives { get; set; }

        /// <summary>
        /// プレイヤー
        /// </summary>
        public BattleCharacterBase[] Players { get; set; }

        /// <summary>
        /// 敵達
        /// </summary>
        public BattleCharacterBase[] Enemies { get; set; }

        /// <summary>
        /// 獲得したゴールド
        /// </summary>
        public int DisplayGold { get; set; }

        /// <summary>
        /// 獲得した魂
        /// </summary>
        public int DisplaySoul { get; set; }

        /// <summary>
        /// 獲得したレアメダル
        /// </summary>
        public int DisplayTreasure { get; set; }

        /// <summary>
        /// オーラギミックでの呪文詠唱開始ターン
        /// </summary>
        public int AuraGimmickCurrentCastTurn { get; set; }

        /// <summary>
        /// リミットギミックでの呪文詠唱開始ターン
        /// </summary>
        public int LimitGimmickCurrentCastTurn { get; set; }

        /// <summary>
        /// 加算する総ダメージ ※ターン制限を超えた時に対戦管理クラスの値を反映します（オーバーキル分など）
        /// </summary>
        public int AddTotalDamage { get; set; }
        #region Trace Methods

        public object[] TokenProperties()
        {
			// A null or empty map gives an empty string. Otherwise the entries are sorted by
			// DeckPosition and each renders as the position's integer value, a dash and the
			// amount, so {3: 120, 1: 0} becomes "1-0 3-120".
			var enemyMinusHitPointsAsString = EnemyMinusHitPoints != null && EnemyMinusHitPoints.Any()
				? string.Join(" ", EnemyMinusHitPoints.OrderBy(x => x.Key).Select(x => ((int)x.Key) + "-" + x.Value.ToString()).ToArray())
				: string.Empty;
			// Revive flags use the same format, and the bool values print as True or False, for
			// example "2-True".
			var enemyRevivesAsString = EnemyRevives != null && EnemyRevives.Any()
				? string.Join(" ", EnemyRevives.OrderBy(x => x.Key).Select(x => ((int)x.Key) + "-" + x.Value.ToString()).ToArray())
				: string.Empty;
			var playersAsString = Players != null && Players.Any()
				? string.Join(" ", Players.OrderBy(x => x.DeckPosition).Select(x => x.ToString()).ToArray())
				: string.Empty;
			var enemiesAsString = Enemies != null && Enemies.Any()
				? string.Join(" ", Enemies.OrderBy(x => x.DeckPosition).Select(x => x.ToString()).ToArray())
				: string.Empty;

			// Returns 13 entries in property declaration order, with the four collections replaced
			// by their strings.
			return new object[]
			{
				FirstBattleId, TurnCount, IsContinued, enemyMinusHitPointsAsString, enemyRevivesAsString, playersAsString, enemiesAsString, DisplayGold, DisplaySoul, DisplayTreasure, AuraGimmickCurrentCastTurn, LimitGimmickCurrentCastTurn, AddTotalDamage
			};
        }

        #endregion

    }

}
