/*
 * Request for evolving one equipped character with the gold to spend; the tokens are EquipId then
 * UseGold, and ToString prints the same two values in a labelled banner.
 */
using System.Linq;

namespace Burst.Shared.Dto.Party
{
    /// <summary>
    /// 進化を行うためのパラメータ
    /// </summary>
    public class PartyEvolutionParameter : IPostParameter
    {
        public long EquipId { get; set; }

        public int UseGold { get; set; }

        public override string ToString()
        {
            return string.Join(" ", "########### PartyEvolutionParameter Start ###########",
              string.Format("EquipId:{0}", EquipId),
              string.Format("UseGold:{0}", UseGold),
              "########### PartyEvolutionParameter End ###########");
        }
        public object[] TokenProperties()
        {
            // EquipId 10 with UseGold 500 yields {10L, 500}.
            return new object[]
      {
        EquipId,
        UseGold
      };
        }
    }
}
