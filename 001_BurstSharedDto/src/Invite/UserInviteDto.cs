/*
 * Shown on the invite-code screen: a user id, nickname, leader character id and the ids of cleared
 * conditions.
 */
using System.Collections.Generic;
using System.Linq;

namespace Burst.Shared.Dto.Invite
{
	/// <summary>
	/// フレンド招待コード入力画面での自動表示
	/// </summary>
	public class UserInviteDto : IApiResultDto
	{
		/// <summary>
		/// ユーザーID
		/// </summary>
		public int Uid { get; set; }

		/// <summary>
		/// ニックネーム
		/// </summary>
		public string Nickname { get; set; }

		/// <summary>
		/// リーダーキャラクターID
		/// </summary>
		public int LeaderCharacterId { get; set; }

		/// <summary>
		/// 達成条件一覧
		/// </summary>
		public int[] ClearedConditionIds { get; set; }

		public override string ToString()
		{
			return string.Join(" ", TokenProperties().Where(x => x != null).Select(x => x.ToString()).ToArray());
		}
		public object[] TokenProperties()
		{
			var item = new List<object>
			{
				Uid,
				Nickname,
				LeaderCharacterId,
			};
			if (ClearedConditionIds != null && ClearedConditionIds.Any())
			{
				// Condition ids are sorted ascending and boxed one per element, so {5, 2} comes
				// after uid, nickname and leader id as 2, 5; null or empty adds nothing.
				item.AddRange(ClearedConditionIds.OrderBy(x => x).Cast<object>().ToArray());
			}
			return item.ToArray();
		}
	}
}
