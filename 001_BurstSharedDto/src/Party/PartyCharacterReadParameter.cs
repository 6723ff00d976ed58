/*
 * Request carrying the equipped character IDs to mark; both ToString and TokenProperties join the
 * IDs with spaces into one string.
 */
using System.Linq;

namespace Burst.Shared.Dto.Party
{
    /// <summary>
    /// キャラクターの復刻確認済みフラグを建てるためのパラメータ
    /// </summary>
    public class PartyCharacterReadParameter : IPostParameter
    {
        public long[] UserEquipCharacterIds { get; set; }

        public override string ToString()
        {
            string s = this.UserEquipCharacterIds == null ? string.Empty :
              string.Join(" ", this.UserEquipCharacterIds.Select(x => x.ToString()).ToArray());
            return string.Join(" ", "########### PartyCharacterReadParameter Start ###########",
              string.Format("[UserEquipCharacterIds]:{0}", s),
              "########### PartyCharacterReadParameter End ###########");
        }
        public object[] TokenProperties()
        {
            // The IDs keep their given order and form a single token, so {5, 2} gives "5 2"; a
            // null array gives an empty string, not an empty array.
            string s = this.UserEquipCharacterIds == null ? string.Empty :
              string.Join(" ", this.UserEquipCharacterIds.Select(x => x.ToString()).ToArray());
            return new object[]
      {
        s
      };
        }
    }
}
