/*
 * Describes one exchange option and turns it into a token list of its IDs, name, counts and
 * selection limits; ToString joins the non-null tokens with spaces.
 */
using static Burst.Shared.Common.AppCode;
using System.Collections.Generic;
using System.Linq;

namespace Burst.Shared.Dto.Party
{
    public class CharacterExchangeDetailDto : IApiResultDto
    {
        public int DetailId { get; set; }
        public EquipCategory EquipCategory { get; set; }

        public int EquipId { get; set; }

        public string Name { get; set; }

        public string CountedName { get; set; }

        public int ItemCount { get; set; }

        public int NeedLuck { get; set; }

        public int CanSelectNeedRarity { get; set; }

        public int CanSelectCount { get; set; }

        public override string ToString()
        {
            return string.Join(" ", this.TokenProperties().Where(x => x != null).Select(x => x.ToString()).ToArray());
        }

        public object[] TokenProperties()
        {
            // EquipCategory and CountedName are not among the tokens. ToString drops a null Name,
            // so DetailId 3, EquipId 100, null Name, ItemCount 1, NeedLuck 0, CanSelectNeedRarity
            // 5 and CanSelectCount 2 give "3 100 1 0 5 2".
            List<object> collection = new List<object>();
            collection.Add(this.DetailId);
            collection.Add(this.EquipId);
            collection.Add(this.Name);
            collection.Add(this.ItemCount);
            collection.Add(this.NeedLuck);
            collection.Add(this.CanSelectNeedRarity);
            collection.Add(this.CanSelectCount);
            return collection.ToArray();
        }
    }
}
