/*
 * Sends the uid of the player that a join answer targets. TokenProperties returns that single
 * value, and ToString prints it as text, so 42 becomes "42".
 */
using System.Linq;

namespace Burst.Shared.Dto.Team
{
	public class RecruitmentBoardRequestJoinAnswerParameter : IPostParameter
	{
        public int TargetUid { get; set; }

        public override string ToString()
        {
            return string.Join(" ", this.TokenProperties().Where(x => x != null).Select(x => x.ToString()).ToArray());
        }

        public object[] TokenProperties()
        {
            var list = new System.Collections.Generic.List<object>
            {
                this.TargetUid,
            };

            return list.ToArray();
        }
	}
}
