using static Burst.Shared.Common.AppCode;

namespace Burst.Shared.Dto.GvG
{
    /// <summary>
    /// A team's ranking entry, holding first- and second-round points and participation counts.
    /// IsPassed marks teams that reached the second round within their sanctuary.
    /// </summary>
    public class TeamRankingDto
    {
        /// <summary>
        /// 順位
        /// </summary>
        public int Rank { get; set; }

        /// <summary>
        /// チームID
        /// </summary>
        public long TeamId { get; set; }

        /// <summary>
        /// チーム名
        /// </summary>
        public string TeamName { get; set; }

        /// <summary>
        /// チームマスターのニックネーム
        /// </summary>
        public string MasterNickname { get; set; }

        /// <summary>
        /// チームマスターの編成リーダーのキャラクターID
        /// </summary>
        public int MasterLeaderCharacterId { get; set; }

        /// <summary>
        /// チーム人数
        /// </summary>
        public int TeamMemberCount { get; set; }

        /// <summary>
        /// 一次戦聖域ポイント
        /// </summary>
        public int FirstHolyPoint { get; set; }

        /// <summary>
        /// 一次戦参加メンバー数
        /// </summary>
        public int FirstJoinMemberCount { get; set; }
        
        /// <summary>
        /// 二次戦聖域ポイント
        /// </summary>
        public int SecondHolyPoint { get; set; }

        /// <summary>
        /// 二次戦参加メンバー数
        /// </summary>
        public int SecondJoinMemberCount { get; set; }

        /// <summary>
        /// 聖域内で二次戦に参加できたチームか否か
        /// </summary>
        public bool IsPassed { get; set; }
    }
}
