/*
 * Carries the GvG standby notice, the deck set for GvG battles and the recovery crest name for the
 * home screen.
 */
using System.Collections.Generic;
using System.Linq;
using Burst.Shared.Dto.User;

namespace Burst.Shared.Dto.Home
{
	/// <summary>
	/// ホームのお知らせ：反省の間
	/// </summary>
	public class HomeBattleNoticeGvGDto : IApiResultDto
	{
		/// <summary>
		/// GVGイベントがスタンバイ状態の場合のみ、「[GVGイベント名]」。それ以外はnull
		/// </summary>
		public string Notice { get; set; }
		/// <summary>
		/// 反省の間バトルに設定しているデッキ
		/// </summary>
		public UserDeckDto UseGvGDeck { get; set; }
		/// <summary>
		/// 反省の間編成にある 祈り残量回復クレストの名前
		/// </summary>
		public string NoticeRecoveryName { get; set; }
		public override string ToString()
		{
			return string.Join(" ", TokenProperties().Where(x => x != null).Select(x => x.ToString()).ToArray());
		}
		public object[] TokenProperties()
		{
			// Order is Notice, deck, crest name; when Notice is null, ToString drops it and the
			// text starts with the deck's text.
			var item = new List<object>
			{
				Notice,
				UseGvGDeck,
				NoticeRecoveryName,
			};
			return item.ToArray();
		}
	}
}
