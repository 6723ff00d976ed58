/*
 * Describes a quest ticket shop's id, its open period and its detail items. TokenProperties lists
 * the id and the start and end dates as tick counts, then appends each detail's tokens sorted by
 * detail Id, so the result does not depend on the array order.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace Burst.Shared.Dto.Shop
{
    public class QuestTicketShopDto : IApiResultDto
    {
        public int ShopId { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        public override string ToString()
        {
            return string.Join(" ", this.TokenProperties().Where(x => x != null).Select(x => x.ToString()).ToArray());
        }

        public QuestTicketShopDetailDto[] QuestTicketShopDetails  { get; set; }

        public object[] TokenProperties()
        {
            var list = new List<object> 
            {
                this.ShopId,
                this.StartDate.Ticks,
                this.EndDate.Ticks
            };

            // Null or empty details add nothing, leaving only the three header tokens.
            if (this.QuestTicketShopDetails != null && this.QuestTicketShopDetails.Any())
            {
                list.AddRange(
                    this.QuestTicketShopDetails
                        .OrderBy(x => x.Id)
                        .SelectMany(x => x.TokenProperties())
                        .ToList());
            }
            return list.ToArray();
        }
    }
}
