/*
 * Carries one turn's outcome of a first-round GvG battle back to the caller: the turn count, the
 * continue, time-up and win flags, both sides' characters, damage and reward totals, gimmick state
 * and settings. ToString builds a one-line, readable dump with a label for each field.
 * TokenProperties returns the same values as a positional array, with the character lists
 * flattened to strings. Both methods render Players and Enemies the same way, sorted by
 * DeckPosition, so two dumps of the same state list the characters in the same order.
 */
using Burst.Shared.Dto.Battle.Core;
using Burst.Shared.Dto.Common;
using Burst.Shared.Dto.Raid;
using System.Linq;
using Burst.Shared.Dto.Configuration;

namespace Burst.Shared.Dto.GvG
{
    public class GvGFirstRoundBattleTurnResultDto : IApiResultDto
    {
        /// <summary>
        /// ターン数
        /// </summary>
        public int TurnCount { get; set; }

        /// <summary>
        /// バトルを継続するなら真
        /// </summary>
        public bool IsContinued { get; set; }

        /// <summary>
        /// タイムオーバー（ターン制限を超えた）かどうか
        /// </summary>
        public bool IsTimeUp { get; set; }

        /// <summary>
        /// バトル勝利かどうか
        /// </summary>
        public bool IsWin { get; set; }


        /// <summary>
        /// 再挑戦された回数
        /// </summary>
        public int RestartCount { get; set; }

        /// <summary>
        /// プレイヤー
        /// </summary>
        public BattleCharacterBase[] Players { get; set; }

        /// <summary>
        /// 敵達
        /// </summary>
        public BattleCharacterBase[] Enemies { get; set; }

        /// <summary>
        /// 合計ダメージ
        /// </summary>
        public int TotalDamage { get; set; }

        /// <summary>
        /// レイドの時間
        /// </summary>
        public long RaidTimeStatmp { get; set; }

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
        /// リミットゲージ
        /// </summary>
        public RaidLimitGaugeDto LimitGauge { get; set; }

        /// <summary>
        /// 現在の合計攻撃力
        /// </summary>
        public int HolyPoint { get; set; }

        /// <summary>
        /// ダメージ結果ダイヤ
        /// </summary>
        public DiamondDto Diamond { get; set; }

        /// <summary>
        /// 動的App設定項目
        /// </summary>
        public FlexibleAppSettingsItem FlexibleAppSettingsItem { get; set; }

        #region Override Methods

        /// <summary>
        /// 自分自身の文字列表現を作る
        /// </summary>
        /// <returns>文字列</returns>
        public override string ToString()
        {
			// A null or empty Players array yields an empty string rather than throwing. Otherwise
			// the characters are sorted by DeckPosition and each gets a "[Players]-" prefix, so
			// characters at positions 2 and 1 print as "[Players]-<pos 1> [Players]-<pos 2>",
			// joined by spaces.
			var playersAsString = Players != null && Players.Any()
                ? string.Join(" ", Players.OrderBy(x => x.DeckPosition).Select(x => "[Players]-" + x.ToString()).ToArray())
                : string.Empty;
			var enemiesAsString = Enemies != null && Enemies.Any()
                ? string.Join(" ", Enemies.OrderBy(x => x.DeckPosition).Select(x => "[Enemies]-" + x.ToString()).ToArray())
                : string.Empty;

            // All parts are joined with single spaces, so the whole dump stays on one line. A null
            // LimitGauge, Diamond or FlexibleAppSettingsItem prints as an empty value, because
            // string.Format turns a null argument into an empty string. HolyPoint appears under
            // the label NowTotalAtkPoint.
            return string.Join(" "
                , "########### RaidTurnResultDto Start ###########"
                , string.Format("TurnCount:{0}", this.TurnCount)
                , string.Format("IsContinued:{0}", this.IsContinued)
                , string.Format("IsTimeUp:{0}", this.IsTimeUp)
                , string.Format("IsWin:{0}", this.IsWin)
                , string.Format("RestartCount:{0}", this.RestartCount)
                , string.Format("Players:{0}", playersAsString)
                , string.Format("Enemies:{0}", enemiesAsString)
                , string.Format("TotalDamage:{0}", this.TotalDamage)
                , string.Format("RaidTimeStatmp:{0}", this.RaidTimeStatmp)
                , string.Format("DisplayGold:{0}", this.DisplayGold)
                , string.Format("DisplaySoul:{0}", this.DisplaySoul)
                , string.Format("DisplayTreasure:{0}", this.DisplayTreasure)
                , string.Format("AuraGimmickCurrentCastTurn:{0}", this.AuraGimmickCurrentCastTurn)
                , string.Format("LimitGauge:{0}", this.LimitGauge)
                , string.Format("NowTotalAtkPoint:{0}", this.HolyPoint)
                , string.Format("Diamond:{0}", this.Diamond)
                , string.Format("FlexibleAppSettingsItem:{0}", this.FlexibleAppSettingsItem)

                , "########### RaidTurnResultDto End ###########"
                );
        }

		#endregion

		#region Trace Methods

		/// <summary>
		/// Returns 17 values in the same order as the property declarations. The entries are
		/// positional, so inserting or reordering one moves every later entry to a new index.
		/// </summary>
		public object[] TokenProperties()
		{
			// Uses the same ordering and empty handling as ToString but without the side prefix,
			// so only the slot in the array tells players from enemies.
			var playersAsString = Players != null && Players.Any()
				? string.Join(" ", Players.OrderBy(x => x.DeckPosition).Select(x => x.ToString()).ToArray())
				: string.Empty;
			var enemiesAsString = Enemies != null && Enemies.Any()
				? string.Join(" ", Enemies.OrderBy(x => x.DeckPosition).Select(x => x.ToString()).ToArray())
				: string.Empty;

			// LimitGauge, Diamond and FlexibleAppSettingsItem go in as objects rather than
			// strings, so these slots may hold null.
			return new object[]
			{
				TurnCount, IsContinued, IsTimeUp, IsWin, RestartCount, playersAsString, enemiesAsString, TotalDamage, RaidTimeStatmp, DisplayGold, DisplaySoul, DisplayTreasure, AuraGimmickCurrentCastTurn, LimitGauge, HolyPoint, Diamond, FlexibleAppSettingsItem
			};
		}

		#endregion
	}
}
