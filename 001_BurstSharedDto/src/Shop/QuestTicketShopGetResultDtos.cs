/*
 * Wraps one QuestTicketShopDto. TokenProperties returns it as one object rather than as flattened
 * tokens, so ToString prints the shop's own text, or an empty string when the shop is null.
 */
using System.Linq;
using static Burst.Shared.Common.AppCode;

namespace Burst.Shared.Dto.Shop
{
	public class QuestTicketShopGetResultDtos : IApiResultDto
	{
		public QuestTicketShopDto QuestTicketShop { get; set; }

        public override string ToString()
        {
            return string.Join(" ", this.TokenProperties().Where(x => x != null).Select(x => x.ToString()).ToArray());
        }

        public object[] TokenProperties()
        {
            return new object[]
            {
                this.QuestTicketShop,
            };
        }
	}
}
