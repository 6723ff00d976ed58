/*
 * Sends the TeamId of the team to request to join. TokenProperties returns that single long value,
 * and ToString prints its digits.
 */
using System.Linq;

namespace Burst.Shared.Dto.Team
{
	public class RecruitmentBoardRequestJoinParameter : IPostParameter
	{
        public long TeamId { get; set; }

        public override string ToString()
        {
            return string.Join(" ", this.TokenProperties().Where(x => x != null).Select(x => x.ToString()).ToArray());
        }

        public object[] TokenProperties()
        {
            var list = new System.Collections.Generic.List<object>
            {
                this.TeamId,
            };

            return list.ToArray();
        }
	}
}
