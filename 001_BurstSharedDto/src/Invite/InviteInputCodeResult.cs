/*
 * Returned after an invite code is entered: the matching user id, nickname and an already-friend
 * flag.
 */
using System.Collections.Generic;
using System.Linq;

namespace Burst.Shared.Dto.Invite
{
	/// <summary>
	/// フレンドの招待コードを入力した後のAPIの返り値
	/// </summary>
	public class InviteInputCodeResult : IApiResultDto
	{
		/// <summary>
		/// 招待コードに対応するユーザーID
		/// </summary>
		public int TargetUid { get; set; }

		/// <summary>
		/// ニックネーム
		/// </summary>
		public string Nickname { get; set; }

		/// <summary>
		/// 既にフレンドかどうか
		/// </summary>
		public bool AlreadyFriend { get; set; }

		public override string ToString()
		{
			return string.Join(" ", TokenProperties().Where(x => x != null).Select(x => x.ToString()).ToArray());
		}
		public object[] TokenProperties()
		{
			// Only the user id and nickname are returned here, so uid 12 and nickname "A" print
			// "12 A".
			var item = new List<object>
			{
				TargetUid,
				Nickname,
			};
			return item.ToArray();
		}
	}
}
