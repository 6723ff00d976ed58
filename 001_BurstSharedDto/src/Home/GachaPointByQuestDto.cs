/*
 * Carries the helper usage count and the gacha points helpers earned, for the home screen;
 * TokenProperties returns both counts in that order and ToString joins them with a space, so 3 and
 * 150 give "3 150".
 */
using System.Collections.Generic;
using System.Linq;

namespace Burst.Shared.Dto.Home
{
	/// <summary>
	/// クエストのハイスコアを使用させると増えるガチャポイントの、ホームでの表示用データ
	/// </summary>
	public class GachaPointByQuestDto : IApiResultDto
	{
		/// <summary>
		/// ヘルパー使用回数
		/// </summary>
		public long HelperUsedCount { get; set; }

		/// <summary>
		/// ヘルパーが獲得したガチャポイント数
		/// </summary>
		public long HelperGotGachaPoint { get; set; }

		public override string ToString()
		{
			return string.Join(" ", TokenProperties().Where(x => x != null).Select(x => x.ToString()).ToArray());
		}
		public object[] TokenProperties()
		{
			var item = new List<object>
			{
				HelperUsedCount,
				HelperGotGachaPoint,
			};
			return item.ToArray();
		}
	}
}
