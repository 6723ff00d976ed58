/*
 * Request for selling equipped characters, with the gold the sale adds. TokenProperties returns
 * AddedGold and the character IDs joined into one space-separated string; ToString shows the same
 * values in a labelled banner.
 */
using System.Linq;
namespace Burst.Shared.Dto.Party
{
    /// <summary>
    /// キャラクター売却におけるリクエストデータを保持
    /// </summary>
    public class PartySellParameter : IPostParameter
    {
        /// <summary>
        /// 売却により増加するゴールド
        /// </summary>
        public int AddedGold { get; set; }

        /// <summary>
        /// 売却するキャラクーターのEquipID
        /// </summary>
        public long[] EquipCharacterIds { get; set; }

        /// <summary>
        /// デバッグ用ト―スト出力メソッド
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            string s = this.EquipCharacterIds == null ? string.Empty :
              string.Join(" ", this.EquipCharacterIds.Select(x => x.ToString()).ToArray());
            return string.Join(" ", "########### PartySellParameter Start ###########",
              string.Format("AddedGold:{0}", AddedGold),
              string.Format("[EquipCharacterIds]:{0}", s),
              "########### PartySellParameter End ###########");
        }

        public object[] TokenProperties()
        {
            // IDs keep their given order and are not sorted, so {12, 7} and {7, 12} give different
            // tokens; a null array gives an empty string.
            string s = this.EquipCharacterIds == null ? string.Empty :
              string.Join(" ", this.EquipCharacterIds.Select(x => x.ToString()).ToArray());
            return new object[]
      {
        AddedGold,
        s
      };
        }
    }
}
