/*
 * Groups the quest, raid, arena and GvG home notices.
 */
using System.Collections.Generic;
using System.Linq;

namespace Burst.Shared.Dto.Home
{
	/// <summary>
	/// ホームのバトル進行度（ボス倒した個数など）のお知らせ
	/// </summary>
	public class HomeBattleNoticeDto : IApiResultDto
	{
		/// <summary>
		/// クエスト
		/// </summary>
		public HomeBattleNoticeQuestDto Quest { get; set; }

		/// <summary>
		/// ダンジョン
		/// </summary>
		public HomeBattleNoticeRaidDto Raid { get; set; }

		/// <summary>
		/// アリーナ
		/// </summary>
		public HomeBattleNoticeArenaDto Arena { get; set; }

		/// <summary>
		/// GVG編成情報
		/// </summary>
		public HomeBattleNoticeGvGDto GvG { get; set; }

		public override string ToString()
		{
			// Each non-null notice prints through its own ToString, so the text is the nested
			// notice texts in quest, raid, arena, GvG order; absent notices are skipped.
			return string.Join(" ", TokenProperties().Where(x => x != null).Select(x => x.ToString()).ToArray());
		}
		public object[] TokenProperties()
		{
			var item = new List<object>
			{
				Quest,
				Raid,
				Arena,
				GvG,
			};
			return item.ToArray();
		}
	}
}
