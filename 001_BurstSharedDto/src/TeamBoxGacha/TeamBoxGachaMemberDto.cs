using Burst.Shared.Dto.Team;

namespace Burst.Shared.Dto.TeamBoxGacha
{
    /// <summary>
    /// チームボックスガチャメンバーDtoクラス
    /// </summary>
    public class TeamBoxGachaMemberDto : TeamMemberDto
    {
        /// <summary>
        /// 本日のガチャ実行回数
        /// </summary>
        public int GachaCount { get; set; }
    }
}
