/*
 * Records when the first and second GvG rounds closed and an expiry fixed by the constructor; the
 * two close times stay null until assigned.
 */
using System;

namespace Burst.Shared.Dto.GvG
{
	public class GvGBatchHistoryDto
	{
		public GvGBatchHistoryDto(DateTimeOffset expireDate)
		{
			ExpireDate = expireDate;
		}

		/// <summary>
		/// 1回目のGVGが終了した時間
		/// </summary>
		public DateTimeOffset? FirstCloseEndDate { get; set; }

		/// <summary>
		/// 2回目のGVGが終了した時間
		/// </summary>
		public DateTimeOffset? SecondCloseEndDate { get; set; }

		/// <summary>
		/// 有効期限
		/// </summary>
		public DateTimeOffset ExpireDate { get; private set; }
	}
}
