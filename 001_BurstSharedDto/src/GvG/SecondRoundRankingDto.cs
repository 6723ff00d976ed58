namespace Burst.Shared.Dto.GvG
{
    /// <summary>
    /// One ranking row that pairs two second-round teams.
    /// </summary>
    public class SecondRoundRankingDto
    {
        /// <summary>
        /// 順位
        /// </summary>
        public int Rank { get; set; }

        /// <summary>
        /// 合計聖域ポイント
        /// </summary>
        public int TotalHolyPoint
        {
            // Sum of both teams' second-round points. Both Team1 and Team2 must be set before this
            // is read, or it throws.
            get { return this.Team1.SecondHolyPoint + this.Team2.SecondHolyPoint; }
        }

        /// <summary>
        /// 一方のチーム
        /// </summary>
        public SecondRoundTeamDto Team1 { get; set; }

        /// <summary>
        /// もう一方のチーム
        /// </summary>
        public SecondRoundTeamDto Team2 { get; set; }
    }
}
