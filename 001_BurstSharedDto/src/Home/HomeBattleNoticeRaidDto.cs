/*
 * Carries whether any raid area is open, the raid notice text and the deck set for raid battles.
 */
using System.Collections.Generic;
using System.Linq;
using Burst.Shared.Dto.User;

namespace Burst.Shared.Dto.Home
{
	/// <summary>
	/// ホームのお知らせ：レイド
	/// </summary>
	public class HomeBattleNoticeRaidDto : IApiResultDto
	{
		/// <summary>
		/// レイドダンジョンに解放済みのエリアがあるか
		/// </summary>
		public bool IsOpen { get; set; }

		///　解放レイドダンジョン名
		public string Notice { get; set; }

		/// レイドバトルに設定しているデッキ
		public UserDeckDto UseRaidBattleDeck { get; set; }

		public override string ToString()
		{
			return string.Join(" ", TokenProperties().Where(x => x != null).Select(x => x.ToString()).ToArray());
		}
		public object[] TokenProperties()
		{
			// IsOpen is a value type and is never dropped by ToString, so the text always starts
			// with True or False.
			var item = new List<object>
			{
				IsOpen,
				Notice,
				UseRaidBattleDeck,
			};
			return item.ToArray();
		}
	}
}
