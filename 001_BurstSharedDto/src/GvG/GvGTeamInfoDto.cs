using static Burst.Shared.Common.AppCode;

namespace Burst.Shared.Dto.GvG
{
    /// <summary>
    /// Per-sanctuary team counts. Each count is nullable, so null means no value, which is not the
    /// same as zero.
    /// </summary>
    public class GvGTeamInfoDto
    {
        /// <summary>
        /// GvGID
        /// </summary>
        public int GvGId { get; set; }

        /// <summary>
        /// 聖域タイプ
        /// </summary>
        public GvGSanctuaryType SanctuaryType { get; set; }

        /// <summary>
        /// 聖域名
        /// </summary>
        public string SanctuaryName { get; set; }

        /// <summary>
        /// 一次戦エントリーチーム数 
        /// </summary>
        public int? EntryTeamCountInFirstRound { get; set; }

        /// <summary>
        /// 一次戦通過チーム数 
        /// </summary>
        public int? PassedTeamCountInFirstRound { get; set; }

        /// <summary>
        /// 二次戦勝利チーム数 
        /// </summary>
        public int? WonTeamCountInSecondRound { get; set; }
    }
}
