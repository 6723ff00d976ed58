/*
 * Carries the GvG id, target user and attack-turn limit for a second-round battle request as a
 * fixed-order value array.
 */
using static Burst.Shared.Common.AppCode;

namespace Burst.Shared.Dto.GvG
{
	public class CreateGvGSecondRoundBattleParameter : IPostParameter
	{
		/// <summary>
		/// GvGテーブルのId
		/// </summary>
		public int GvGId { get; set; }

		/// <summary>
		/// バトル対象のユーザーID
		/// </summary>
		public int TargetUid { get; set; }

		/// <summary>
		/// 最大攻撃ターン数
		/// </summary>
		public GvGAttackTurnCountType AttackTurnCount { get; set; }

		public object[] TokenProperties()
		{
			// The enum is cast to int so the array holds its number, not its name.
			return new object[]
			{
				GvGId,
				TargetUid,
				(int)AttackTurnCount
			};
		}
	}
}
