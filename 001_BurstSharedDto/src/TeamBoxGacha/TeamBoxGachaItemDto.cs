using static Burst.Shared.Common.AppCode;

namespace Burst.Shared.Dto.TeamBoxGacha
{
    /// <summary>
    /// チームボックスガチャのアイテムDto
    /// </summary>
    public class TeamBoxGachaItemDto
    {
        /// <summary>
        /// 装備カテゴリ
        /// </summary>
        public EquipCategory EquipCategory { get; set; }

        /// <summary>
        /// 装備Id
        /// </summary>
        public int EquipId { get; set; }

        /// <summary>
        /// 並び順
        /// </summary>
        public int Num { get; set; }

        /// <summary>
        /// キャラクター名・アイテム名
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// ガチャ実行数
        /// </summary>
        public int Count { get; set; }

        /// <summary>
        /// ガチャ実行上限数
        /// </summary>
        public int MaxCount { get; set; }
    }
}
