using static Burst.Shared.Common.AppCode;

namespace Burst.Shared.Dto.Character
{
    /// <summary>
    /// キャラクター融合売却マスタ情報
    /// </summary>
    public class CharacterFusionSellMasterDto : IPostParameter, IApiResultDto
    {
        /// <summary>
        /// キャラのレアリティ
        /// </summary>
        public int Rarity { get; set; }

        /// <summary>
        /// キャラのレベル
        /// </summary>
        public int Level { get; set; }

        /// <summary>
        /// 融合によって得られる経験値
        /// </summary>
        public int FusionExp { get; set; }

        /// <summary>
        /// キャラの売却価格
        /// </summary>
        public int SellGold { get; set; }

        /// <summary>
        /// All ints; the order is rarity, level, exp, gold.
        /// </summary>
        public object[] TokenProperties()
        {
            return new object[] { Rarity, Level, FusionExp, SellGold };
        }
    }
}
