/*
 * Sends the filters for a recruitment board query: a member count, an average rank condition and
 * an order type.
 */
using System.Linq;

using static Burst.Shared.Common.AppCode;

namespace Burst.Shared.Dto.Team
{
	public class RecruitmentBoardGetParameter : IPostParameter
	{
        public int MemberCount { get; set; }
        public AverageRankCondition AverageRankCondition { get; set; }
        public OrderType OrderType { get; set; }

        public override string ToString()
        {
            return string.Join(" ", this.TokenProperties().Where(x => x != null).Select(x => x.ToString()).ToArray());
        }

        public object[] TokenProperties()
        {
            var list = new System.Collections.Generic.List<object>
            {
                this.MemberCount,
                (int)this.AverageRankCondition,
                (int)this.OrderType,
            };

            return list.ToArray();
        }
	}
}
