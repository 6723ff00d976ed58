/*
 * Describes a team's GvG state: its first-round placement, second-round result and matching id,
 * its members as UserGvGDto records, a revival time and a live ranking snapshot.
 * CurrentTeamRankingDto is declared alongside it. ToString produces one log line that nests each
 * member's own string.
 */
using System;
using System.Linq;

namespace Burst.Shared.Dto.GvG
{
    /// <summary>
    /// チームのGvG情報
    /// </summary>
    public class TeamGvGDto
    {
        public int GvGId { get; set; }
        public long TeamId { get; set; }
        public string TeamName { get; set; }
        public Burst.Shared.Common.AppCode.GvGSanctuaryType SanctuaryType { get; set; }
        /// <summary>
        /// 1回戦順位
        /// </summary>
        public int? RankingInFirstRound { get; set; }
        /// <summary>
        /// 2回戦成績
        /// </summary>
        public bool? IsWonInSecondRound { get; set; }
        /// <summary>
        /// 1回戦が終わったかどうか
        /// </summary>
        public bool? IsPassedFirstRound { get; set; }
        /// <summary>
        /// 2回戦のマッチングID
        /// </summary>
        public long? SecondMatchingId { get; set; }
        /// <summary>
        /// メンバー
        /// </summary>
        public UserGvGDto[] UserGvGDtos { get; set; }
        /// <summary>
        /// 聖域に起こる時間
        /// </summary>
        public DateTime? RevivalDate { get; set; }
        /// <summary>
        /// 現在のチーム順位情報
        /// </summary>
        public CurrentTeamRankingDto CurrentRankingDto { get; set; }

        public override string ToString()
        {
            // Members are sorted by Uid, so the line is the same however the array is ordered.
            // Null and empty arrays both give an empty member section.
            var UserGvGDtosStr = UserGvGDtos == null || !UserGvGDtos.Any() ? string.Empty : string.Join(" ",
                UserGvGDtos.OrderBy(x => x.Uid).Select(x => "[UserGvGDtos]-" + x));

            // Nullables print in three different ways. A null RankingInFirstRound prints 0 and a
            // null IsWonInSecondRound prints False. IsPassedFirstRound and SecondMatchingId are
            // passed as they are, so null prints as nothing, e.g. "IsPassedFirstRound:
            // SecondMatchingId:". RevivalDate and CurrentRankingDto do not appear in the output.
            return string.Join(" ",
                "########### TeamGvGDto Start ###########",
                string.Format("GvGId:{0}", GvGId),
                string.Format("TeamId:{0}", TeamId),
                string.Format("TeamName:{0}", TeamName),
                string.Format("SanctuaryType:{0}", (int)this.SanctuaryType),
                string.Format("RankingInFirstRound:{0}", RankingInFirstRound ?? 0),
                string.Format("IsWonInSecondRound:{0}", IsWonInSecondRound ?? false),
                string.Format("IsPassedFirstRound:{0}", IsPassedFirstRound),
                string.Format("SecondMatchingId:{0}", SecondMatchingId),
                string.Format("UserGvGDtos:{0}", UserGvGDtosStr),
                "########### TeamGvGDto End ###########"
            );
        }
    }

    /// <summary>
    /// チームの現在順位情報
    /// </summary>
    public class CurrentTeamRankingDto
    {
        /// <summary>
        /// 1回戦の現在順位
        /// </summary>
        public int CurrentRankingInFirstRound { get; set; }
        /// <summary>
        /// 1回戦の参加チーム数
        /// </summary>
        public int EntryTeamCountInFirstRound { get; set; }
        /// <summary>
        /// 1回戦が終わったかどうか
        /// </summary>
        public bool IsCurrentPassedFirstRound { get; set; }
    }
}
