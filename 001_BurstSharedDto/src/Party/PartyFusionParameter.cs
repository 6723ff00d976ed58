/*
 * Request for fusing material characters into one equipped character; the tokens are EquipId, then
 * the material IDs joined with spaces into one string.
 */
using System.Linq;

namespace Burst.Shared.Dto.Party
{
    /// <summary>
    /// キャラクター合成を行うためのパラメータ
    /// </summary>
    public class PartyFusionParameter : IPostParameter
    {
        public long EquipId { get; set; }

        public long[] MaterialIds { get; set; }

        public override string ToString()
        {
            string s = this.MaterialIds == null ? string.Empty :
              string.Join(" ", this.MaterialIds.Select(x => x.ToString()).ToArray());
            return string.Join(" ", "########### PartyFusionParameter Start ###########",
              string.Format("EquipId:{0}", EquipId),
              string.Format("[MaterialIds]:{0}", s),
              "########### PartyFusionParameter End ###########");
        }
        public object[] TokenProperties()
        {
            // Material IDs keep their given order, so {8, 3} gives "8 3"; a null array gives an
            // empty string token.
            string s = this.MaterialIds == null ? string.Empty :
              string.Join(" ", this.MaterialIds.Select(x => x.ToString()).ToArray());
            return new object[]
      {
        EquipId,
        s
      };
        }
    }
}
