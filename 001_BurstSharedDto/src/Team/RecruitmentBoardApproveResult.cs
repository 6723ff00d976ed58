/*
 * Wraps one TeamMemberDto as an approval result. TokenProperties holds the member as one object,
 * so ToString prints the member's own space-joined tokens, or an empty string when the member is
 * null.
 */
using System.Collections.Generic;
using System.Linq;

namespace Burst.Shared.Dto.Team
{
	public class RecruitmentBoardApproveResult : IApiResultDto 
	{
        public TeamMemberDto TeamMember { get; set; }

        public override string ToString()
        {
            return string.Join(" ", this.TokenProperties().Where(x => x != null).Select(x => x.ToString()).ToArray());
        }

        public object[] TokenProperties()
        {
            var list = new List<object>
            {
                this.TeamMember,
            };

            return list.ToArray();
        }
	}
}
