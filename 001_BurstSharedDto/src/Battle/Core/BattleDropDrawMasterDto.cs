/*
 * A plain data row of a drop table. It holds the stage and area it belongs to, an equipment
 * category, element and rarity, the item id and count, a rare flag and an integer Percentage. It
 * has no behaviour.
 */
using static Burst.Shared.Common.AppCode;

namespace Burst.Shared.Dto.Battle.Core
{
    /// <summary>
    /// ドロップ排出テーブルのマスタ情報DTO
    /// </summary>
    public class BattleDropDrawMasterDto
    {
        /// <summary>ステージID</summary>
        public int StageId { get; set; }

        /// <summary>エリアID</summary>
        public int AreaId { get; set; }

        /// <summary>装備の装備カテゴリー</summary>
        public EquipCategory EquipCategory { set; get; }

        /// <summary>エレメント</summary>
        public ElementType Element { set; get; }

        /// <summary>レアリティ</summary>
        public Rarity Rarity { set; get; }

        /// <summary>アイテムID</summary>
        public int ItemId { set; get; }

        /// <summary>ドロップ数</summary>
        public int ItemCount { set; get; }

        /// <summary>レアフラグ</summary>
        public bool IsRare { set; get; }

        public int Percentage { set; get; }
    }
}
