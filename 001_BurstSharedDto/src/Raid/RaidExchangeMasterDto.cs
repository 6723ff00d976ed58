/*
 * Describes one raid medal exchange entry: the medal used, the price, the exchange window, and the
 * character or item received. ToString gives a log line that RaidExchangeSelectDto also joins into
 * its token string.
 */
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.Common;
using System;
using System.Linq;


namespace Burst.Shared.Dto.Raid
{
    /// <summary>
    /// レイドメダル交換所情報
    /// </summary>
    public class RaidExchangeMasterDto
    {
        /// <summary>ID</summary> 
        public int Id { get; set; }

        /// <summary>レイドメダルID</summary> 
        public int RaidCashId { get; set; }

        /// <summary>必要レイドメダル</summary> 
        public int Price { get; set; }

        /// <summary>交換開始日時</summary> 
        public DateTime StartDate { get; set; }

        /// <summary>交換終了日時</summary> 
        public DateTime EndDate { get; set; }

        /// <summary>交換アイテム</summary> 
        public UserEquipCharacterDto GoodsCharacterDto { get; set; }

        /// <summary>交換アイテム</summary> 
        public ItemDto GoodsItemDto { get; set; }

        /// <summary>
        /// ログ用ToString
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Dates are printed as Ticks, a count of 100-nanosecond intervals, so the text does
            // not depend on culture date formats. The two goods fields are both printed, and a
            // null one prints an empty value, for example "GoodsItemDto:". The output feeds the
            // exchange screen's token input, so changes here change that input.
            return string.Join(" ",
                                "########### RaidExchangeMasterDto Start ###########",
                                string.Format("Id:{0}", Id),
                                string.Format("RaidCashId:{0}", RaidCashId),
                                string.Format("Price:{0}", Price),
                                string.Format("StartDate:{0}", StartDate.Ticks),
                                string.Format("EndDate:{0}", EndDate.Ticks),
                                string.Format("GoodsCharacterDto:{0}", GoodsCharacterDto),
                                string.Format("GoodsItemDto:{0}", GoodsItemDto),
                                "########### RaidExchangeMasterDto End ###########"
                                );
        }
    }
}
