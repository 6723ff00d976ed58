/*
 * Holds a GvG second-round battle's identifiers, timestamp and per-position damage summaries for
 * both sides; TokenProperties flattens them into an object array whose last two entries are text
 * forms of the dictionaries.
 */
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Core;
using System.Collections.Generic;
using System.Linq;

namespace Burst.Shared.Dto.GvG
{
	public class GvGSecondRoundBattleResultParameter : IPostParameter
	{
		public int GvGId { get; set; }
		public int TargetUid { get; set; }
		public long TimeStamp { get; set; }

		public Dictionary<DeckPosition, DamagePointSummaryDto> PlayerDamagePointSummaries { get; set; }
		public Dictionary<DeckPosition, DamagePointSummaryDto> EnemyDamagePointSummaries { get; set; }

		public object[] TokenProperties()
		{
			// Entries are sorted by position so dictionary order cannot change the text: a key
			// with numeric value 1 gives "1-" plus its summary's ToString, space-joined. A null
			// dictionary gives an empty string.
			var playerDamagePointInfo = PlayerDamagePointSummaries == null
				? string.Empty
				: string.Join(" ", PlayerDamagePointSummaries.OrderBy(x => x.Key).Select(x => ((int)x.Key) + "-" + x.Value.ToString()).ToArray());

			var enemyDamagePointInfo = EnemyDamagePointSummaries == null
				? string.Empty
				: string.Join(" ", EnemyDamagePointSummaries.OrderBy(x => x.Key).Select(x => ((int)x.Key) + "-" + x.Value.ToString()).ToArray());

			return new object[] { GvGId, TargetUid, TimeStamp,
				playerDamagePointInfo,enemyDamagePointInfo};
		}
	}
}
