/*
 * Result after a first-round loss: the stored battle record id, win and time-up flags and the user
 * info, given as both a readable dump and a fixed-order value array.
 */
using System.Linq;
using Burst.Shared.Dto.User;

namespace Burst.Shared.Dto.GvG
{
	/// <summary>
	/// 1度目の勝負で負けた時のDTO
	/// </summary>
	public class GvGFirstRoundBattleLoseDto : IApiResultDto
	{
		/// <summary>
		/// DBに保存してある、勝利時の保存されているレコードID
		/// </summary>
		public long FirstBattleId { get; set; }
		/// <summary>
		/// 勝った場合
		/// </summary>
		public bool IsWon { get; set; }
		/// <summary>
		/// ターン不足で負けた場合
		/// </summary>
		public bool IsTimeUp { get; set; }
		/// <summary>
		/// ユーザー情報
		/// </summary>
		public UserInfoDto UserInfo { get; set; }

		public override string ToString()
		{
			// UserInfo is printed through its own ToString; a null UserInfo leaves its label with
			// nothing after it.
			return string.Join(" ", new[]
			{
				"########### GvGFirstBattleLoseDto Start ###########",
				$"FirstBattleId:{FirstBattleId}",
				$"IsWon:{IsWon}",
				$"IsTimeUp:{IsTimeUp}",
				$"UserInfo:{UserInfo}",
				"########### GvGFirstBattleLoseDto End ###########",
			});
		}

		public object[] TokenProperties()
		{
			// Order is id, IsWon, IsTimeUp, UserInfo; moving one item shifts the position of every
			// item after it.
			return new object[]
			{
				FirstBattleId,
				IsWon,
				IsTimeUp,
				UserInfo,
			};
		}
	}
}
