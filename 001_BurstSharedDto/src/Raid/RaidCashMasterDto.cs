/*
 * Describes one raid medal category: its weekly caps for normal and ranking weeks, the exchange
 * cap, the counts earned in each kind of week, and the count after reduction. ToString gives a log
 * line. RaidExchangeSelectDto joins that line into its token string, so the output format also
 * feeds token generation.
 */
using System.Linq;


namespace Burst.Shared.Dto.Raid
{
    /// <summary>
    /// RaidCashMasterDto
    /// </summary>
    public class RaidCashMasterDto
    {
        /// <summary>ID</summary> 
        public int Id { get; set; }

        /// <summary>レイドメダルカテゴリ</summary> 
        public int Category { get; set; }

        /// <summary>名前</summary> 
        public string Name { get; set; }

        /// <summary>レイドメダル（通常週の上限数）</summary> 
        public int NormalWeekLimit { get; set; }

        /// <summary>レイドメダル（ランキング週の上限数）</summary> 
        public int RankingWeekLimit { get; set; }

        /// <summary>レイドメダル交換上限数</summary> 
        public int CashLimitCount { get; set; }

        /// <summary>通常週レイドメダル獲得数</summary>
        public int NormalWeekCashCount { get; set; }

        /// <summary>ランキング週レイドメダル獲得数</summary> 
        public int RankingWeekCashCount { get; set; }

        /// <summary>レイドメダル削減後獲得数</summary> 
        public int TotalCashCount { get; set; }

        /// <summary>
        /// ログ用ToString
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Name is not among the printed fields, so changing it leaves this text unchanged.
            // Every other field is an int and prints as a plain number, with no null handling
            // needed. Adding, removing or reordering fields here changes the exchange screen's
            // token input as well as the logs.
            return string.Join(" ",
                                "########### RaidCashMasterDto Start ###########",
                                string.Format("Id:{0}", Id),
                                string.Format("Category:{0}", Category),
                                string.Format("NormalWeekLimit:{0}", NormalWeekLimit),
                                string.Format("RankingWeekLimit:{0}", RankingWeekLimit),
                                string.Format("CashLimitCount:{0}", CashLimitCount),
                                string.Format("NormalWeekCashCount:{0}", NormalWeekCashCount),
                                string.Format("RankingWeekCashCount:{0}", RankingWeekCashCount),
                                string.Format("TotalCashCount:{0}", TotalCashCount),
                                "########### RaidCashMasterDto End ###########"
                                );
        }
    }
}
