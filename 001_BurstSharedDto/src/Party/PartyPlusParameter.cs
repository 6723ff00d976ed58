/*
 * Request for strengthening one equipped character with plus items; the tokens are EquipId, then
 * the item IDs joined with spaces into one string.
 */
using System.Linq;

namespace Burst.Shared.Dto.Party
{
    /// <summary>
    /// 強化アイテムを使用して、キャラクターの強化を行うためのパラメータ
    /// </summary>
    public class PartyPlusParameter : IPostParameter
    {
        public long EquipId { get; set; }
        public int[] PlusItemIds { get; set; }

        public override string ToString()
        {
            string s = this.PlusItemIds == null ? string.Empty :
              string.Join(" ", this.PlusItemIds.Select(x => x.ToString()).ToArray());
            return string.Join(" ", "########### PartyPlusParameter Start ###########",
              string.Format("EquipId:{0}", EquipId),
              string.Format("[PlusItemIds]:{0}", s),
              "########### PartyPlusParameter End ###########");
        }
        public object[] TokenProperties()
        {
            // Item IDs keep their given order and duplicates stay, so {4, 4, 1} gives "4 4 1"; a
            // null array gives an empty string token.
            string s = this.PlusItemIds == null ? string.Empty :
              string.Join(" ", this.PlusItemIds.Select(x => x.ToString()).ToArray());
            return new object[]
            {
              EquipId,
              s
            };
        }
    }
}
