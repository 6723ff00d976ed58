/*
 * Request parameter naming an exchange and the equipment IDs to use; the tokens are Id followed by
 * the IDs in ascending order.
 */
using System.Collections.Generic;
using System.Linq;

namespace Burst.Shared.Dto.Party
{
    public class CharacterExchangeParameter : IPostParameter
    {
        public int Id { get; set; }
        public long[] EquipIds { get; set; }

        public override string ToString()
        {
            return string.Join(" ", this.TokenProperties().Where(x => x != null).Select(x => x.ToString()).ToArray());
        }

        public object[] TokenProperties()
        {
            List<object> collection = new List<object>();
            collection.Add(this.Id);
            if (this.EquipIds != null && this.EquipIds.Any())
            {
                // Cast<object> boxes each long, because a long[] cannot be added to a List<object>
                // directly; Id 7 with EquipIds {30, 10} gives "7 10 30".
                collection.AddRange(this.EquipIds.OrderBy(x => x).Cast<object>().ToArray());
            }
            return collection.ToArray();
        }
    }
}
