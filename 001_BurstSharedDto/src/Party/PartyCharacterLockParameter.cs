/*
 * Request naming one equipped character to lock or unlock; its single token is
 * UserEquipCharacterId, and ToString prints it inside a labelled banner.
 */
using System.Linq;

namespace Burst.Shared.Dto.Party
{
    /// <summary>
    /// キャラクターのロック/アンロックを行うためのパラメータ
    /// </summary>
    public class PartyCharacterLockParameter : IPostParameter
    {
        public long UserEquipCharacterId { get; set; }

        public override string ToString()
        {
            return string.Join(" ", "########### PartyCharacterLockParameter Start ###########",
              string.Format("UserEquipCharacterId:{0}", UserEquipCharacterId),
              "########### PartyCharacterLockParameter End ###########");
        }
        public object[] TokenProperties()
        {
            // The long is boxed into the object array, so a caller reading the token gets a long,
            // not an int.
            return new object[]
      {
        UserEquipCharacterId
      };
        }
    }
}
