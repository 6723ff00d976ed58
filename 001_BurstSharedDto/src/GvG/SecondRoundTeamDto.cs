namespace Burst.Shared.Dto.GvG
{
    /// <summary>
    /// Second-round team data shown inside a ranking row.
    /// </summary>
    public class SecondRoundTeamDto
    {
        /// <summary>
        /// チーム名
        /// </summary>
        public string TeamName { get; set; }

        /// <summary>
        /// チーム人数
        /// </summary>
        public int TeamMemberCount { get; set; }
        
        /// <summary>
        /// 二次戦聖域ポイント
        /// </summary>
        public int SecondHolyPoint { get; set; }

        /// <summary>
        /// 二次戦参加メンバー数
        /// </summary>
        public int SecondJoinMemberCount { get; set; }
    }
}
