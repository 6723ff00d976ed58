/*
 * Settings payload made up of feature-open flags, store and policy URLs, three multi-search meter
 * values, a minimum trade-ranking rank and one more URL. TokenProperties lists every property in
 * declaration order, and ToString joins the non-null ones with spaces.
 */
using System.Linq;

namespace Burst.Shared.Dto.Configuration
{
    /// <summary>
    /// Flexible App Settings key-valueペアのvalue
    /// </summary>
    public class FlexibleAppSettingsItem : IApiResultDto
    {
        /// <summary>
        /// ショップが解放されているか
        /// </summary>
        public bool IsOpenShop { get; set; }

        /// <summary>
        /// ガチャが解放されているか
        /// </summary>
        public bool IsOpenGacha { get; set; }

        /// <summary>
        /// 音符の人達、解放されているか
        /// </summary>
        public bool IsOpenStoryMovie { get; set; }

        /// <summary>
        /// クエストが解放されているか
        /// </summary>
        public bool IsOpenQuest { get; set; }

        /// <summary>
        /// レイドが解放されているか
        /// </summary>
        public bool IsOpenRaid { get; set; }

        /// <summary>
        /// ギルド対抗戦が解放されているか
        /// </summary>
        public bool IsOpenGvG { get; set; }

        /// <summary>
        /// アリーナが解放されているか
        /// </summary>
        public bool IsOpenArena { get; set; }

        /// <summary>
        /// These strings may be null. Such entries are kept in TokenProperties but dropped by
        /// ToString.
        /// </summary>
        public string AppStoreId { get; set; }

        public string IosTermsOfUseUrl { get; set; }

        public string AndroidTermsOfUseUrl { get; set; }

        public string IosSctlUrl { get; set; }

        public string AndroidSctlUrl { get; set; }

        public string FdmlUrl { get; set; }

        public string PrivacyPolicyUrl { get; set; }

        /// <summary>
        /// Floats are emitted as boxed values, and ToString formats them using the current culture.
        /// </summary>
        public float MultiSearchMeterQuest { get; set; }

        public float MultiSearchMeterTrade { get; set; }

        public float MultiSearchMeterTeam { get; set; }

        /// <summary>
        /// トレードランキングに参加できるランクの最低値
        /// </summary>
        public int TradeCanRank { get; set; }

        public string TwitterUrl { get; set; }

        public override string ToString()
        {
            // Because null strings are skipped, the joined text is not positional: a missing
            // AppStoreId shifts every later value left by one slot.
            return string.Join(" ", TokenProperties().Where(x => x != null).Select(x => x.ToString()).ToArray());
        }

        public object[] TokenProperties()
        {
            // Seven flags come first, then seven string values, three meters, TradeCanRank and
            // TwitterUrl, for 19 entries in all. Reordering them changes every later position.
            return new object[]
            {
                IsOpenShop,
                IsOpenGacha,
                IsOpenStoryMovie,
                IsOpenQuest,
                IsOpenRaid,
                IsOpenGvG,
                IsOpenArena,
                AppStoreId,
                IosTermsOfUseUrl,
                AndroidTermsOfUseUrl,
                IosSctlUrl,
                AndroidSctlUrl,
                FdmlUrl,
                PrivacyPolicyUrl,
                MultiSearchMeterQuest,
                MultiSearchMeterTrade,
                MultiSearchMeterTeam,
                TradeCanRank,
                TwitterUrl
            };
        }
    }
}
