/*
 * Describes one guidance banner by id, destination URL and display order.
 */
using System.Collections.Generic;
using System.Linq;

namespace Burst.Shared.Dto.Home
{
	/// <summary>
	/// ノーマルクエストにチュートリアルに従った形で遷移させるためのバナー(大象の依頼)
	/// </summary>
	public class InductionBannerDto : IApiResultDto
	{
		/// <summary>
		/// バナーのID　Main_Entrance_Banner.xlsx参照
		/// </summary>
		public int Id { get; set; }

		/// <summary>
		/// 遷移用のURL
		/// </summary>
		public string Url { get; set; }

		/// <summary>
		/// バナーの表示順序
		/// </summary>
		public int Order { get; set; }

		public override string ToString()
		{
			return string.Join(" ", TokenProperties().Where(x => x != null).Select(x => x.ToString()).ToArray());
		}
		public object[] TokenProperties()
		{
			// Values go in the order Id, Url, Order; a null Url is kept here but dropped by
			// ToString, so id 4, no URL and order 2 print "4 2".
			var item = new List<object>
			{
				Id,
				Url,
				Order
			};
			return item.ToArray();
		}
	}
}
