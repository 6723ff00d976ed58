/*
 * Wraps one GvG event-period notice for the home screen; TokenProperties and ToString both pass
 * through to that single object, and a null notice gives an empty string.
 */
using System.Collections.Generic;
using System.Linq;
using Burst.Shared.Dto.GvG;

namespace Burst.Shared.Dto.Home
{
	/// <summary>
	/// 反省の間開催周期に対するおしらせ
	/// </summary>
	public class HomeGvGNoticeDto : IApiResultDto
	{
		/// <summary>
		/// イベント期間に対するお知らせ情報
		/// </summary>
		public GvGNoticeDto NoticeEntry { get; set; }

		public override string ToString()
		{
			return string.Join(" ", TokenProperties().Where(x => x != null).Select(x => x.ToString()).ToArray());
		}
		public object[] TokenProperties()
		{
			var item = new List<object>
			{
				NoticeEntry,
			};
			return item.ToArray();
		}
	}
}
