namespace Burst.Shared.Dto.Character
{
    /// <summary>
    ///  輪廻マスタ情報
    /// </summary>
    public class RebirthMasterDto
    {
        /// <summary>
        /// ベースキャラ
        /// </summary>
        public int CharacterId { get; set; }

        /// <summary>
        /// 輪廻先キャラ
        /// </summary>
        public int ToCharacterId { get; set; }

        /// <summary>
        /// 素材一覧
        /// </summary>
        public RebirthMaterialMasterDto[] Materials { get; set; }
    }

    /// <summary>
    /// 輪廻素材マスタ情報
    /// </summary>
    public class RebirthMaterialMasterDto
    {
        /// <summary>
        /// 素材キャラ
        /// </summary>
        public int MaterialCharacterId { get; set; }

        /// <summary>
        /// 素材キャラ必要ラック
        /// </summary>
        public int MaterialNeedLuck { get; set; }
    }

    /// <summary>
    /// 輪廻の必要値段
    /// </summary>
    public class RebirthCostPriceMasterDto
    {
        /// <summary>
        /// キャラクターのコスト
        /// </summary>
        public int Cost { get; set; }

        /// <summary>
        ///輪廻にかかる値段
        /// </summary>
        public int Price { get; set; }
    }

    /// <summary>
    /// 輪廻の必要値段（キャラ毎）
    /// </summary>
    public class RebirthCharacterPriceMasterDto
    {
        /// <summary>
        /// キャラクター
        /// </summary>
        public int CharacterId { get; set; }

        /// <summary>
        ///輪廻にかかる値段
        /// </summary>
        public int Price { get; set; }
    }
}
