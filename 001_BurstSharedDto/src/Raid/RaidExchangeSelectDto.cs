/*
 * Result for the medal exchange screen: the tutorial state, medal categories, exchange entries and
 * app settings. TokenProperties converts each list into a string ordered by Id.
 */
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Configuration;
using System.Linq;


namespace Burst.Shared.Dto.Raid
{
    /// <summary>
    /// レイドメダル交換所Dto
    /// </summary>
    public class RaidExchangeSelectDto : IApiResultDto
    {
        /// <summary>
        /// レイドチュートリアル状態
        /// レイドメダル交換所チュートリアル用
        /// </summary>
        public RaidTutorialState RaidState { get; set; }

        /// <summary>レイドメダル情報</summary> 
        public RaidCashMasterDto[] RaidCashMasterList { get; set; }

        /// <summary>レイドメダル交換所情報</summary> 
        public RaidExchangeMasterDto[] RaidExchangeMasterList { get; set; }

        /// <summary>フレキシブル設定アプリケーション情報</summary>
        public FlexibleAppSettingsItem FlexibleAppSettingsItem { get; set; }

        /// <summary>
        /// トークン生成時の検証対象プロパティ
        /// </summary>
        /// <returns></returns>
        public object[] TokenProperties()
        {
            // Sorting by Id makes the string independent of array order. A null array gives an
            // empty string.
            string raidCashMasterListMoji = RaidCashMasterList == null ?
                    string.Empty : string.Join(" ", RaidCashMasterList.OrderBy(x => x.Id).Select(x => x.ToString()).ToArray());

            // Entries are sorted by Id and stringified the same way, with null giving an empty
            // string.
            string raidExchangeMasterListMoji = RaidExchangeMasterList == null ?
                string.Empty : string.Join(" ", RaidExchangeMasterList.OrderBy(x => x.Id).Select(x => x.ToString()).ToArray());
            // RaidState is cast to int. The two list strings follow in a fixed order, with the
            // settings last.
            return new object[] { (int)RaidState,raidCashMasterListMoji, raidExchangeMasterListMoji, FlexibleAppSettingsItem };
        }
    }
}
