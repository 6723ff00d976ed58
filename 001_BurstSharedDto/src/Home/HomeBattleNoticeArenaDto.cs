/*
 * Holds the deck set for arena battles; its value array has that single deck, and ToString yields
 * the deck's own text, or an empty string when no deck is set.
 */
using System.Collections.Generic;
using System.Linq;
using Burst.Shared.Dto.User;

namespace Burst.Shared.Dto.Home
{
	/// <summary>
	/// ホームのお知らせ：アリーナ
	/// </summary>
	public class HomeBattleNoticeArenaDto : IApiResultDto
	{
		/// <summary>
		/// アリーナバトルに設定しているデッキ
		/// </summary>
		public UserDeckDto UseArenaDeck { get; set; }

		public override string ToString()
		{
			return string.Join(" ", TokenProperties().Where(x => x != null).Select(x => x.ToString()).ToArray());
		}
		public object[] TokenProperties()
		{
			var item = new List<object>
			{
				UseArenaDeck,
			};
			return item.ToArray();
		}
	}
}
