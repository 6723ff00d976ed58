using System;
using System.Linq;
using static Burst.Shared.Common.AppCode;

namespace Burst.Shared.Dto.GvG
{
	/// <summary>
	/// GVG 1試合目用
	/// <para>終了時：FinishFirstBattle API</para>
	/// </summary>
	public class GvGFirstRoundBattleResultDto : IApiResultDto
	{
		/// <summary>
		/// Result code of the battle request.
		/// </summary>
		public BattleApiErrorCode ErrorCode { get; set; }

		/// <summary>
		/// エラーメッセージ
		/// </summary>
		public string ErrorMessage { get; set; }

		/// <summary>
		/// 反省の間クエストのタイトル
		/// </summary>
		public string GvGQuestTitle { get; set; }

		/// <summary>
		/// 成功した場合の時間
		/// </summary>
		public DateTime SuccessDateTime { get; set; }

		/// <summary>
		/// バトル前の聖域ポイント
		/// </summary>
		public int BeforeTotalHolyPoint { get; set; }

		/// <summary>
		/// バトル後の聖域ポイント
		/// </summary>
		public int AfterTotalHolyPoint { get; set; }

		/// <summary>
		/// バトルに参加したメンバー一覧
		/// </summary>
		public UserGvGFirstBattleMemberDto[] FirstBattleMemberDtos { get; set; }

		/// <summary>
		/// 1試合目終了時、ターン上限制限が行われている場合はtrue
		/// </summary>
		public bool IsTimeLimit { get; set; }

		/// <summary>
		/// Tokens cover the title, the success time in ticks, the point totals, the members and the
		/// limit flag.
		/// </summary>
		public object[] TokenProperties()
		{
			// Members are sorted by JoinUid and joined into one string so the token does not
			// depend on array order; a null array becomes an empty string.
			var members = FirstBattleMemberDtos == null ? string.Empty : string.Join(" ", FirstBattleMemberDtos.OrderBy(x => x.JoinUid).Select(x => x.ToString()).ToArray());
			return new object[]
			{
				GvGQuestTitle,
				SuccessDateTime.Ticks,
				BeforeTotalHolyPoint,
				AfterTotalHolyPoint,
				members,
				IsTimeLimit,
			};
		}
	}
}
