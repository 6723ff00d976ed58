/*
 * Describes one exchangeable item in a quest ticket shop. TokenProperties flattens its eight
 * fields into an ordered token list, which QuestTicketShopDto appends for each detail. ToString
 * joins the non-null tokens with spaces.
 */
using System.Linq;
using System.Collections.Generic;

namespace Burst.Shared.Dto.Shop
{
    public class QuestTicketShopDetailDto : IApiResultDto
    {

        public int Id { get; set; }

        public int EquipId { get; set; }

        public string Name { get; set; }

        public int NeedDiamond { get; set; }

        public int HasCount { get; set; }

        public bool CanExchange { get; set; }

        /// <summary>
        /// A null FromRank stays a null entry in TokenProperties, so the list still has eight
        /// tokens, but ToString skips it.
        /// </summary>
        public int? FromRank { get; set; }

        public bool IsExchangeToday { get; set; }

        public override string ToString()
        {
            return string.Join(" ", this.TokenProperties().Where(x => x != null).Select(x => x.ToString()).ToArray());
        }

        public object[] TokenProperties()
        {
            var list = new System.Collections.Generic.List<object>
            {
                this.Id,
                this.EquipId,
                this.Name,
                this.NeedDiamond,
                this.HasCount,
                this.CanExchange,
                this.FromRank,
                this.IsExchangeToday
            };

            return list.ToArray();
        }

    }
}
