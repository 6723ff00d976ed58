/*
 * Lists the guidance banners and flattens them into one array for the result.
 */
using System.Collections.Generic;
using System.Linq;

namespace Burst.Shared.Dto.Home
{
	/// <summary>
	/// InductionBannerのGetの結果DTO
	/// </summary>
	public class InductionBannerGetResultDto : IApiResultDto
	{
		/// <summary>
		/// ノーマルクエストにチュートリアルに従った形で遷移させるためのバナー(大象の依頼)
		/// </summary>
		public InductionBannerDto[] InductionBanners { get; set; }

		public override string ToString()
		{
			return string.Join(" ", TokenProperties().Where(x => x != null).Select(x => x.ToString()).ToArray());
		}
		public object[] TokenProperties()
		{
			var item = new List<object>();
			if (InductionBanners != null && InductionBanners.Any())
			{
				// Banners are sorted by Order, with ties keeping their input order, and each adds
				// three values, so two banners give six; null or empty input gives an empty array.
				item.AddRange(InductionBanners.OrderBy(x => x.Order).SelectMany(x => x.TokenProperties()));
			}
			return item.ToArray();
		}
	}
}
