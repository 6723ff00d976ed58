/*
 * Sends a single Message for a recruitment request. TokenProperties returns only that string, and
 * ToString returns an empty string when it is null, because null tokens are filtered out.
 */
using System.Linq;

namespace Burst.Shared.Dto.Team
{
	public class RecruitmentBoardRecruitParameter : IPostParameter
	{
        public string Message { get; set; }

        public override string ToString()
        {
            return string.Join(" ", this.TokenProperties().Where(x => x != null).Select(x => x.ToString()).ToArray());
        }

        public object[] TokenProperties()
        {
            var list = new System.Collections.Generic.List<object>
            {
                this.Message,
            };

            return list.ToArray();
        }
	}
}
