/*
 * Carries a GvG second-round turn result: error fields, both sides' battle characters, the last
 * attack timestamp and a display flag. ToString and TokenProperties build the same
 * position-ordered text for each side, one inside a single bannered log line, the other as an
 * object array.
 */
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Core;
using System.Linq;

namespace Burst.Shared.Dto.GvG
{
	public class GvGSecondRoundBattleTurnResultDto : IApiResultDto
	{
		public BattleApiErrorCode ErrorCode { get; set; }
		public string ErrorMessage { get; set; }
		public BattleCharacterBase[] Players { get; set; }
		public BattleCharacterBase[] Enemies { get; set; }
		public long LastAttackTimeStatmp { get; set; }
		public bool ShouldShowSliceIn { get; set; }


		public override string ToString()
		{
			// Sorting by DeckPosition keeps the text independent of array order; a null or empty
			// array leaves nothing after "Players:" or "Enemies:".
			string playersInfo = (Players != null && Players.Any()) ? string.Join(" ", Players.OrderBy(x => x.DeckPosition).Select(x => x.ToString()).ToArray()) : string.Empty;
			string enemiesInfo = (Enemies != null && Enemies.Any()) ? string.Join(" ", Enemies.OrderBy(x => x.DeckPosition).Select(x => x.ToString()).ToArray()) : string.Empty;

			return string.Join(" ", new string[]
			   {
				   "########### GvGSecondRoundBattleTurnResultDto Start ###########",
				   string.Format("Players:{0}",playersInfo),
				   string.Format("Enemies:{0}",enemiesInfo),
				   string.Format("LastAttackTimeStatmp:{0}",LastAttackTimeStatmp),
				   string.Format("ShouldShowSliceIn:{0}",ShouldShowSliceIn),
				   "########### GvGSecondRoundBattleTurnResultDto End ###########"
			   });
		}

		/// <summary>
		/// Returns players text, enemies text, timestamp and flag in that order; ErrorCode and
		/// ErrorMessage are not included.
		/// </summary>
		public object[] TokenProperties()
		{
			string playersInfo = (Players != null && Players.Any()) ? string.Join(" ", Players.OrderBy(x => x.DeckPosition).Select(x => x.ToString()).ToArray()) : string.Empty;
			string enemiesInfo = (Enemies != null && Enemies.Any()) ? string.Join(" ", Enemies.OrderBy(x => x.DeckPosition).Select(x => x.ToString()).ToArray()) : string.Empty;

			return new object[] { playersInfo, enemiesInfo, LastAttackTimeStatmp, ShouldShowSliceIn };
		}
	}
}
