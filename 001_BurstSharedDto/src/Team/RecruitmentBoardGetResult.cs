/*
 * Returns a recruitment board view for the own team. TokenProperties builds one flat list: five
 * header values first, then the boards sorted by TeamId, then the candidates sorted by Uid.
 * SelfRecruitmentBoard is not part of the token list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using static Burst.Shared.Common.AppCode;

namespace Burst.Shared.Dto.Team
{
	public class RecruitmentBoardGetResult : IApiResultDto
	{
		public long SelfTeamId { get; set; }

		public int SelfTeamMasterUid { get; set; }

		public RecruitmentState RecruitmentState { get; set; }

		public RecruitmentBoardDto[] RecruitmentBoards { get; set; }

        public RecruitmentBoardDto SelfRecruitmentBoard { get; set; }

        public CandidateDto[] Candidates { get; set; }

        public TeamDto RequestedTeam { get; set; }

        public DateTime? CanRequestDate { get; set; }

		public override string ToString()
		{
            return string.Join(" ", this.TokenProperties().Where(x => x != null).Select(x => x.ToString()).ToArray());
		}

        public object[] TokenProperties()
        {
            var list = new List<object>
            {
                this.SelfTeamId,
                this.SelfTeamMasterUid,
                (int)this.RecruitmentState,
                (CanRequestDate == null) ? 0 : CanRequestDate.Value.Ticks,
                this.RequestedTeam,
            };

            if (this.RecruitmentBoards != null && this.RecruitmentBoards.Any())
            {
                list.AddRange(
                    this.RecruitmentBoards
                        .OrderBy(x => x.TeamId)
                        .SelectMany(x => x.TokenProperties())
                        .ToList()
                    );
            }

            if (this.Candidates != null && this.Candidates.Any())
            {
                list.AddRange(
                    this.Candidates
                        .OrderBy(x => x.Uid)
                        .SelectMany(x => x.TokenProperties())
                        .ToList());
            }

            return list.ToArray();
        }
	}
}
