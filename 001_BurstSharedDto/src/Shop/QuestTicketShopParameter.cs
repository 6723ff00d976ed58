/*
 * Sends a single Id for a quest ticket shop request. TokenProperties returns just that value, and
 * ToString prints it as text, so an Id of 5 becomes "5".
 */
using System.Linq;
using System.Collections.Generic;
using static Burst.Shared.Common.AppCode;

namespace Burst.Shared.Dto.Shop
{
	public class QuestTicketShopParameter : IPostParameter
	{
		public int Id { get; set; }

        public override string ToString()
        {
            return string.Join(" ", this.TokenProperties().Where(x => x != null).Select(x => x.ToString()).ToArray());
        }

        public object[] TokenProperties()
        {
            var list = new System.Collections.Generic.List<object>
            {
                this.Id,
            };

            return list.ToArray();
        }
	}
}
