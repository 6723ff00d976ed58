/*
 * Builds the home-screen notice payload: a shown-today flag, per-day quest notices, a gacha notice
 * and limited-shop notices. Each DTO turns itself into a flat object array in TokenProperties, and
 * its ToString drops the nulls from that array and joins the rest with spaces, so a nested DTO
 * prints through its own ToString. Collections are sorted before flattening, so the result does
 * not depend on the order in which the arrays were filled.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Burst.Shared.Dto.Home
{
	/// <summary>
	/// ホーム画面に表示する、ゲーム内お知らせDTO
	/// </summary>
	public class EventNoticeDto : IApiResultDto
	{
		/// <summary>
		/// 本日既にお知らせを表示したか
		/// </summary>
		public bool AlreadyShowToday { get; set; }

		/// <summary>
		/// お知らせのクエスト情報
		/// </summary>
		public EventNoticeQuestDto[] EventNoticeQuests { get; set; }

		/// <summary>
		/// お知らせのガチャ情報
		/// </summary>
		public EventNoticeGachaDto EventNoticeGacha { get; set; }

		/// <summary>
		/// お知らせの期間限定ショップ情報
		/// </summary>
		public EventNoticeLimitedShopDto[] EventNoticeLimitedShops { get; set; }

		public override string ToString()
		{
			// Nulls are removed before joining, so a missing gacha notice leaves no gap, but
			// positions in the text then no longer line up with positions in the array.
			return string.Join(" ", TokenProperties().Where(x => x != null).Select(x => x.ToString()).ToArray());
		}
		public object[] TokenProperties()
		{
			// Only the flag, the gacha object and the shop array go in; the shop array stays a
			// single element and is not flattened.
			var item = new List<object>
			{
				AlreadyShowToday,
				EventNoticeGacha,
				EventNoticeLimitedShops,
			};
			return item.ToArray();
		}
	}

	/// <summary>
	/// 内部情報の為DTOではない
	/// </summary>
	public struct EventNoticeQuest
	{
		public string Title { get; set; }

		public string SubTitle { get; set; }

		public DateTime StartDate { get; set; }

		public DateTime EndDate { get; set; }
	}

	/// <summary>
	/// 日ごとの開催中クエストのお知らせDTO
	/// </summary>
	public class EventNoticeQuestDto : IApiResultDto
	{
		/// <summary>
		/// 表示する日付
		/// </summary>
		public DateTime Date { get; set; }

		/// <summary>
		/// 表示するイベント情報
		/// </summary>
		public EventNoticeQuestDetailDto[] Details { get; set; }

		public override string ToString()
		{
			return string.Join(" ", TokenProperties().Where(x => x != null).Select(x => x.ToString()).ToArray());
		}
		public object[] TokenProperties()
		{
			var list = new List<object>
			{
				Date.Ticks,
			};
			// With Details null or empty, the result is just the date ticks.
			if (Details != null && Details.Any())
			{
				// Details are ordered by start time and each contributes its four values, so two
				// details give 1 + 4 + 4 = 9 elements.
				list.AddRange(Details.OrderBy(x => x.StartDate).SelectMany(x => x.TokenProperties()));
			}
			return list.ToArray();
		}
	}

	public class EventNoticeQuestDetailDto : IApiResultDto
	{
		public string Title { get; set; }

		public string SubTitle { get; set; }

		public DateTime StartDate { get; set; }

		public DateTime EndDate { get; set; }

		public override string ToString()
		{
			return string.Join(" ", TokenProperties().Where(x => x != null).Select(x => x.ToString()).ToArray());
		}
		public object[] TokenProperties()
		{
			// Dates go in as Ticks, so they appear as numbers rather than as culture-formatted
			// text.
			var item = new List<object>
			{
				Title,
				SubTitle,
				StartDate.Ticks,
				EndDate.Ticks,
			};
			return item.ToArray();
		}
	}

	/// <summary>
	/// 開催中のガチャのお知らせDTO
	/// </summary>
	public class EventNoticeGachaDto : IApiResultDto
	{
		public string Title { get; set; }

		public DateTime EndDate { get; set; }

		public int ImageId { get; set; }

		public override string ToString()
		{
			return string.Join(" ", TokenProperties().Where(x => x != null).Select(x => x.ToString()).ToArray());
		}
		public object[] TokenProperties()
		{
			var item = new List<object>
			{
				Title,
				EndDate.Ticks,
				ImageId,
			};
			return item.ToArray();
		}
	}

	public class EventNoticeLimitedShopDto : IApiResultDto
	{
		public int ImageId { get; set; }

		public string Title { get; set; }

		public DateTime EndDate { get; set; }

		public string[] ItemNames { get; set; }

		public override string ToString()
		{
			return string.Join(" ", TokenProperties().Where(x => x != null).Select(x => x.ToString()).ToArray());
		}
		public object[] TokenProperties()
		{
			var list = new List<object>
			{
				ImageId,
				Title,
				EndDate.Ticks,
			};
			if (ItemNames != null && ItemNames.Any())
			{
				// Item names are sorted with the default string comparer and appended one per
				// element; {"b","a"} yields ImageId, Title, EndDate ticks, "a", "b".
				list.AddRange(ItemNames.OrderBy(x => x).Cast<object>().ToArray());
			}
			return list.ToArray();
		}
	}
}
