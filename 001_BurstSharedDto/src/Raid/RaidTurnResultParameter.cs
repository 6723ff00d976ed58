/*
 * Describes the turn report posted for one raid participant. It holds identifiers for the raid,
 * host, user and stage, the turn counters, per-enemy hit point loss and revive flags, both sides'
 * characters, combat statistics, reward display values and gimmick cast turns. TokenProperties is
 * its only behavior: it flattens each collection into ordered text and returns every property as
 * one positional array.
 */
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;
using System.Linq;
using System.Collections.Generic;

namespace Burst.Shared.Dto.Raid
{
	public class RaidTurnResultParameter : IPostParameter
	{
		public long RaidId { get; set; }
		public int HostUserId { get; set; }
		public int UserId { get; set; }
		public int CommonTurnCount { get; set; }
		public int TurnCount { get; set; }
		public int StageId { get; set; }
		public int TypeId { get; set; }
		public int AreaId { get; set; }
		public bool IsContinued { get; set; }
		public Dictionary<DeckPosition, int> EnemyMinusHitPoints { get; set; }
		public Dictionary<DeckPosition, bool> EnemyRevives { get; set; }
		public BattleCharacterBase[] Players { get; set; }
		public BattleCharacterBase[] Enemies { get; set; }
		public int MaxComboCount { get; set; }
		public int MaxBurstAttackContinueCount { get; set; }
		public int MaxBurstChainRollCount { get; set; }
		public int TotalBurstChainCount { get; set; }
		public int TotalFullBurstChainCount { get; set; }
		public int TotalPerfectChaseActionCount { get; set; }
		public Dictionary<BattleConstBase.AuraGimmickCategory, int> AuraEffectCount { get; set; }
		public int DisplayGold { get; set; }
		public int DisplaySoul { get; set; }
		public int DisplayTreasure { get; set; }
		public int AuraGimmickCurrentCastTurn { get; set; }
		public int LimitGimmickCurrentCastTurn { get; set; }
		public int AddTotalDamage { get; set; }

		public object[] TokenProperties()
		{
			// Dictionaries keyed by DeckPosition are sorted by key and written as the key's
			// integer value, a dash and the value. For enemies at positions 0 and 2 that lost 120
			// and 40 hit points, the text is "0-120 2-40". A null or empty dictionary gives an
			// empty string.
			string stringEnemyMinusHitPoints = EnemyMinusHitPoints != null && EnemyMinusHitPoints.Any() ? string.Join(" ", EnemyMinusHitPoints.OrderBy(x => x.Key).Select(x => (int)x.Key + "-" + x.Value.ToString()).ToArray()) : string.Empty;
			// The flags print through bool.ToString, so the revive text reads like "0-False
			// 2-True".
			string stringEnemyRevives = EnemyRevives != null && EnemyRevives.Any() ? string.Join(" ", EnemyRevives.OrderBy(x => x.Key).Select(x => (int)x.Key + "-" + x.Value.ToString()).ToArray()) : string.Empty;
			string stringPlayers = Players != null && Players.Any() ? string.Join(" ", Players.OrderBy(x => x.DeckPosition).Select(x => x.ToString()).ToArray()) : string.Empty;
			string stringEnemies = Enemies != null && Enemies.Any() ? string.Join(" ", Enemies.OrderBy(x => x.DeckPosition).Select(x => x.ToString()).ToArray()) : string.Empty;
			string stringAuraEffectCounts = AuraEffectCount != null && AuraEffectCount.Any() ? string.Join(" ", AuraEffectCount.OrderBy(x => x.Key).Select(x => (int)x.Key + "-" + x.Value.ToString()).ToArray()) : string.Empty;

			// This order fixes each value's index. A new property needs a chosen position, since
			// inserting one in the middle moves every later entry.
			return new object[]
			{ 
				RaidId,
				HostUserId,
				UserId,
				CommonTurnCount,
				TurnCount,
				StageId,
				TypeId,
				AreaId,
				IsContinued,
				stringEnemyMinusHitPoints,
				stringEnemyRevives,
				stringPlayers,
				stringEnemies,
				MaxComboCount,
				MaxBurstAttackContinueCount,
				MaxBurstChainRollCount,
				TotalBurstChainCount,
				TotalFullBurstChainCount,
				TotalPerfectChaseActionCount,
				stringAuraEffectCounts,
				DisplayGold,
				DisplaySoul,
				DisplayTreasure,
				AuraGimmickCurrentCastTurn,
				LimitGimmickCurrentCastTurn,
				AddTotalDamage
			};
		}
	}
}
