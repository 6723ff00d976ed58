/*
 * Basic shop info: its id, open window, product details, the month's charge total and the monthly
 * pass flag. TokenProperties combines the shop's own values with each detail's token values into
 * one flat array.
 */
using System.Collections.Generic;
using System.Dynamic;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Burst.Shared.Dto.Shop
{
    /// <summary>
    /// ショップ基本情報DTO
    /// </summary>
    public class ShopDto : IApiResultDto, IPostParameter
    {
        /// <summary>ショップID</summary>
        public int ShopId { get; set; }

        /// <summary>開催開始日時</summary>
        public DateTime StartDate { get; set; }

        /// <summary>開催終了日時</summary>
        public DateTime EndDate { get; set; }

        /// <summary>ショップ詳細情報DTO</summary>
        public ShopDetail[] ShopDetails { get; set; }

        /// <summary>当月の課金累計額</summary>
        public int ChargingForCurrentMonth { get; set; }

        /// <summary>月額パスの購入可能か否か</summary>
        public bool HasMonthlyPass { get; set; }

        /// <summary>
        /// トークン生成時の検証対象プロパティ
        /// </summary>
        /// <returns></returns>
        public object[] TokenProperties()
        {
            // Dates go in as Ticks, a long count of 100-nanosecond intervals, rather than as
            // DateTime objects.
            var properties = new List<object> { ShopId, StartDate.Ticks, EndDate.Ticks,ChargingForCurrentMonth,HasMonthlyPass};

            // With null details, only the 5 shop values are produced.
            if (ShopDetails != null)
            {
                // Details are sorted by ProductId with the default string comparer, and each one's
                // 8 values are appended flat. For example, two details give 5 + 16 = 21 values.
                properties.AddRange(ShopDetails.OrderBy(x=>x.ProductId).SelectMany(x => x.TokenProperties()).ToList());
            }

            // Without nesting, the detail values cannot be told apart by boundary, only by
            // position.
            return properties.ToArray();
        }
    }
}
