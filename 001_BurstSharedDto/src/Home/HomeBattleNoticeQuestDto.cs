/*
 * Holds one clear-progress text for the home screen; with Notice null, TokenProperties returns a
 * one-element array holding null and ToString returns an empty string.
 */
using System.Collections.Generic;
using System.Linq;

namespace Burst.Shared.Dto.Home
{
	/// <summary>
	/// ホームのお知らせ：クエスト
	/// </summary>
	public class HomeBattleNoticeQuestDto : IApiResultDto
	{
		/// <summary>
		/// クエストが一度もクリアされていない時はnull
		/// エリアが最深クリアの場合、「[エリア名]をクリア」
		/// エリアの中で最深クリアのものがある場合、「[エリア名]-[ステージ名]をクリア」
		/// </summary>
		public string Notice { get; set; }

		public override string ToString()
		{
			return string.Join(" ", TokenProperties().Where(x => x != null).Select(x => x.ToString()).ToArray());
		}
		public object[] TokenProperties()
		{
			var item = new List<object>
			{
				Notice,
			};
			return item.ToArray();
		}
	}
}
