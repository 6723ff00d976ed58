/*
 * Wraps an exchange period with its detail entries; TokenProperties emits Id, the start and end
 * Ticks, then each detail's tokens with the details sorted by DetailId, so the result does not
 * depend on array order.
 */
using static Burst.Shared.Common.AppCode;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Burst.Shared.Dto.Party
{
    public class CharacterExchangeGetResultDto : IApiResultDto
    {
        public int Id { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        public CharacterExchangeDetailDto[] CharacterExchangeDetails { get; set; }

        public override string ToString()
        {
            return string.Join(" ", this.TokenProperties().Where(x => x != null).Select(x => x.ToString()).ToArray());
        }

        public object[] TokenProperties()
        {
            List<object> collection = new List<object>();
            collection.Add(this.Id);
            collection.Add(this.StartDate.Ticks);
            collection.Add(this.EndDate.Ticks);
            // Details are expanded inline through CharacterExchangeDetailDto.TokenProperties
            // rather than added as objects; a null or empty array adds nothing.
            if (this.CharacterExchangeDetails != null && this.CharacterExchangeDetails.Any())
            {
                collection.AddRange(this.CharacterExchangeDetails.OrderBy(x => x.DetailId).SelectMany(x => x.TokenProperties()).ToList());
            }
            return collection.ToArray();
        }
    }
}
