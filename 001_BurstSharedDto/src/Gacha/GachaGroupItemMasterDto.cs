using static Burst.Shared.Common.AppCode;

namespace Burst.Shared.Dto.Gacha
{
    /// <summary>
    /// ガチャグループアイテムマスター Dto
    /// </summary>
    public class GachaGroupItemMasterDto
    {
        /// <summary>
        /// グループID
        /// </summary>
        public int GroupId { get; set; }

        /// <summary>
        /// 機能カテゴリコード
        /// </summary>
        public int EquipCategory { get; set; }

        /// <summary>
        /// 対象のID(キャラクターならキャラクターID、紋章ならEquipId)
        /// </summary>
        public int EquipId { get; set; }

        /// <summary>
        /// 抽選率
        /// </summary>
        public int Rate { get; set; }

        /// <summary>
        /// キャラクタータイプ (0:キャラクター以外)
        /// </summary>
        public int CharacterType { get; set; }

        /// <summary>
        /// レアリティ (0:キャラクター以外)
        /// </summary>
        public int Rarity { get; set; }
    }
}
