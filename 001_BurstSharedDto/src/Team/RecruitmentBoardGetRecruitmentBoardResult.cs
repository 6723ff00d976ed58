/*
 * Returns a list of recruitment boards. TokenProperties concatenates each board's tokens sorted by
 * TeamId, and returns an empty array when the list is null or empty. The class does not override
 * ToString.
 */
using System.Collections.Generic;
using System.Linq;

namespace Burst.Shared.Dto.Team
{
	public class RecruitmentBoardGetRecruitmentBoardResult : IApiResultDto 
	{ 
		public RecruitmentBoardDto[] RecruitmentBoards { get; set; }

        public object[] TokenProperties()
        {
            var list = new List<object>();

            if (this.RecruitmentBoards != null && this.RecruitmentBoards.Any()) 
            {
                list.AddRange(
                    this.RecruitmentBoards
                        .OrderBy(x => x.TeamId)
                        .SelectMany(x => x.TokenProperties())
                        .ToList()
                    );
            }

            return list.ToArray();
        }
	}
}
