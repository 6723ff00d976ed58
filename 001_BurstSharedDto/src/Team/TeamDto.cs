/*
 * Describes a team with its members, the date when recruiting and searching become available, a
 * GvG flag and the recruitment state. TokenProperties lists five header values, then the members'
 * tokens in a fixed order, and ToString joins the non-null tokens with spaces.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using static Burst.Shared.Common.AppCode;

namespace Burst.Shared.Dto.Team
{
	public class TeamDto : IApiResultDto
	{
        /// <summary>
        /// チームID
        /// </summary>
        public long TeamId { get; set; }

        /// <summary>
        /// チーム名
        /// </summary>
		public string TeamName { get; set; }

        /// <summary>
        /// メンバー達
        /// </summary>
        public TeamMemberDto[] TeamMembers { get; set; }

        /// <summary>
        /// メンバー募集＆メンバー検索が使用可能な日時
        /// </summary>
        public DateTime? CanRecruitAndSearchDate { get; set; }

        /// <summary>
        /// 団体戦期間中かどうか
        /// </summary>
        public bool IsDuringGvG { get; set; }

        public RecruitmentState RecruitmentState { get; set; }

		public override string ToString()
		{
            return string.Join(" ", this.TokenProperties().Where(x => x != null).Select(x => x.ToString()).ToArray());
		}

        public object[] TokenProperties()
        {
            var list = new List<object>
            {
                this.TeamId,
                this.TeamName,
                (CanRecruitAndSearchDate == null) ? 0 : CanRecruitAndSearchDate.Value.Ticks,
                this.IsDuringGvG,
                (int)this.RecruitmentState,
            };

            // A null or empty member list leaves only the five header tokens.
            if (this.TeamMembers != null && this.TeamMembers.Any())
            {
                list.AddRange(
                    this.TeamMembers
                        .OrderBy(x => x.IsMaster)
                        .ThenBy(x => x.JoinedDate)
                        .SelectMany(x => x.TokenProperties())
                        .ToList()
                    );
            }

            return list.ToArray();
        }
	}
}
