/*
 * Carries the outcome of one raid turn: the continuation, time-up and win flags, both sides'
 * characters, damage and reward display values, combo and chain statistics, aura counts, and the
 * attached gauge, diamond and settings objects. ToString and TokenProperties flatten the same data
 * in two ways. ToString yields a single labeled line wrapped in banners, while TokenProperties
 * yields a positional array of raw values. Both sort characters by DeckPosition and aura counts by
 * category, so the output does not depend on array or dictionary order.
 */
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;
using Burst.Shared.Dto.Common;
using Burst.Shared.Dto.Configuration;
using System.Linq;
using System.Collections.Generic;

namespace Burst.Shared.Dto.Raid
{
	public class RaidTurnResultDto : IApiResultDto
	{
		public int TurnCount { get; set; }
		public bool IsContinued { get; set; }
		public bool IsTimeUp { get; set; }
		public bool IsWin { get; set; }
		public BattleCharacterBase[] Players { get; set; }
		public BattleCharacterBase[] Enemies { get; set; }
		public int TotalDamage { get; set; }
		public long RaidTimeStatmp { get; set; }
		public int DisplayGold { get; set; }
		public int DisplaySoul { get; set; }
		public int DisplayTreasure { get; set; }
		public int MaxComboCount { get; set; }
		public int MaxBurstAttackContinueCount { get; set; }
		public int MaxBurstChainRollCount { get; set; }
		public int TotalBurstChainCount { get; set; }
		public int TotalFullBurstChainCount { get; set; }
		public int TotalPerfectChaseActionCount { get; set; }
		public Dictionary<BattleConstBase.AuraGimmickCategory, int> AuraEffectCounts { get; set; }
		public int AuraGimmickCurrentCastTurn { get; set; }
		public RaidLimitGaugeDto LimitGauge { get; set; }
		public int NowTotalAtkPoint { get; set; }
		public DiamondDto Diamond { get; set; }
		public FlexibleAppSettingsItem FlexibleAppSettingsItem { get; set; }

		public override string ToString()
		{
			// A null array and an empty array both give an empty string. Otherwise each character
			// is ordered by DeckPosition and prefixed with "[Players]-", so the text follows seat
			// order regardless of how the array was filled.
			string stringPlayers = Players != null && Players.Any() ? string.Join(" ", Players.OrderBy(x => x.DeckPosition).Select(x => "[Players]-" + x.ToString()).ToArray()) : string.Empty;
			string stringEnemies = Enemies != null && Enemies.Any() ? string.Join(" ", Enemies.OrderBy(x => x.DeckPosition).Select(x => "[Enemies]-" + x.ToString()).ToArray()) : string.Empty;
			// Each entry becomes its category's integer value, a dash and the count, sorted by
			// category; categories 1 and 3 with counts 2 and 5 give "1-2 3-5".
			string stringAuraEffectCounts = AuraEffectCounts != null && AuraEffectCounts.Any() ? string.Join(" ", AuraEffectCounts.OrderBy(x => x.Key).Select(x => (int)x.Key + "-" + x.Value.ToString()).ToArray()) : string.Empty;

			// LimitGauge, Diamond and FlexibleAppSettingsItem are passed straight to
			// string.Format, which writes an empty string for null and otherwise uses each
			// object's own ToString output.
			return string.Join(" ", new string[] {
				"########### RaidTurnResultDto Start ###########",
				string.Format("TurnCount:{0}", TurnCount),
				string.Format("IsContinued:{0}", IsContinued),
				string.Format("IsTimeUp:{0}", IsTimeUp),
				string.Format("IsWin:{0}", IsWin),
				string.Format("Players:{0}", stringPlayers),
				string.Format("Enemies:{0}", stringEnemies),
				string.Format("TotalDamage:{0}", TotalDamage),
				string.Format("RaidTimeStatmp:{0}", RaidTimeStatmp),
				string.Format("DisplayGold:{0}", DisplayGold),
				string.Format("DisplaySoul:{0}", DisplaySoul),
				string.Format("DisplayTreasure:{0}", DisplayTreasure),
				string.Format("MaxComboCount:{0}", MaxComboCount),
				string.Format("MaxBurstAttackContinueCount:{0}", MaxBurstAttackContinueCount),
				string.Format("MaxBurstChainRollCount:{0}", MaxBurstChainRollCount),
				string.Format("TotalBurstChainCount:{0}", TotalBurstChainCount),
				string.Format("TotalFullBurstChainCount:{0}", TotalFullBurstChainCount),
				string.Format("TotalPerfectChaseActionCount:{0}", TotalPerfectChaseActionCount),
				string.Format("AuraEffectCounts:{0}", stringAuraEffectCounts),
				string.Format("AuraGimmickCurrentCastTurn:{0}", AuraGimmickCurrentCastTurn),
				string.Format("LimitGauge:{0}", LimitGauge),
				string.Format("NowTotalAtkPoint:{0}", NowTotalAtkPoint),
				string.Format("Diamond:{0}", Diamond),
				string.Format("FlexibleAppSettingsItem:{0}", FlexibleAppSettingsItem),
				"########### RaidTurnResultDto End ###########"
			});
		}

		/// <summary>
		/// Returns the same values as ToString without labels, banners or the "[Players]-" and
		/// "[Enemies]-" prefixes. The array is positional, so inserting or reordering entries
		/// shifts the index of every later value. LimitGauge, Diamond and FlexibleAppSettingsItem
		/// go in as objects rather than text.
		/// </summary>
		public object[] TokenProperties()
		{
			string stringPlayers = Players != null && Players.Any() ? string.Join(" ", Players.OrderBy(x => x.DeckPosition).Select(x => x.ToString()).ToArray()) : string.Empty;
			string stringEnemies = Enemies != null && Enemies.Any() ? string.Join(" ", Enemies.OrderBy(x => x.DeckPosition).Select(x => x.ToString()).ToArray()) : string.Empty;
			string stringAuraEffectCounts = AuraEffectCounts != null && AuraEffectCounts.Any() ? string.Join(" ", AuraEffectCounts.OrderBy(x => x.Key).Select(x => (int)x.Key + "-" + x.Value.ToString()).ToArray()) : string.Empty;

			return new object[]
			{ 
				TurnCount,
				IsContinued,
				IsTimeUp,
				IsWin,
				stringPlayers,
				stringEnemies,
				TotalDamage,
				RaidTimeStatmp,
				DisplayGold,
				DisplaySoul,
				DisplayTreasure,
				MaxComboCount,
				MaxBurstAttackContinueCount,
				MaxBurstChainRollCount,
				TotalBurstChainCount,
				TotalFullBurstChainCount,
				TotalPerfectChaseActionCount,
				stringAuraEffectCounts,
				AuraGimmickCurrentCastTurn,
				LimitGauge,
				NowTotalAtkPoint,
				Diamond,
				FlexibleAppSettingsItem
				};
		}
	}
}
