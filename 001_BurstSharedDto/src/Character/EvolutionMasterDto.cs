namespace Burst.Shared.Dto.Character
{
    /// <summary>
    ///  進化マスタ情報
    /// </summary>
    public class EvolutionMasterDto
    {
        /// <summary>
        /// ベースキャラ
        /// </summary>
        public int CharacterId { get; set; }

        /// <summary>
        /// 進化先キャラ
        /// </summary>
        public int ToCharacterId { get; set; }

        /// <summary>
        /// 進化に必要なアイテムの１つ目のID
        /// </summary>
        public int ItemId1 { get; set; }
        /// <summary>
        /// 進化に必要なアイテムの１つ目のカウント
        /// </summary>
        public int ItemId1Count { get; set; }

        /// <summary>
        /// 進化に必要なアイテムの２つ目のID
        /// </summary>
        public int ItemId2 { get; set; }
        /// <summary>
        /// 進化に必要なアイテムの２つ目のカウント
        /// </summary>
        public int ItemId2Count { get; set; }

        /// <summary>
        /// 進化に必要なアイテムの３つ目のID
        /// </summary>
        public int ItemId3 { get; set; }
        /// <summary>
        /// 進化に必要なアイテムの３つ目のカウント
        /// </summary>
        public int ItemId3Count { get; set; }

        /// <summary>
        /// 進化に必要なアイテムの４つ目のID
        /// </summary>
        public int ItemId4 { get; set; }
        /// <summary>
        /// 進化に必要なアイテムの４つ目のカウント
        /// </summary>
        public int ItemId4Count { get; set; }

        /// <summary>
        /// 進化に必要なアイテムの５つ目のID
        /// </summary>
        public int ItemId5 { get; set; }
        /// <summary>
        /// 進化に必要なアイテムの５つ目のカウント
        /// </summary>
        public int ItemId5Count { get; set; }
    }

    /// <summary>
    /// 進化の必要値段
    /// </summary>
    public class EvolutionCostPriceMasterDto
    {
        /// <summary>
        /// キャラクターのコスト
        /// </summary>
        public int Cost { get; set; }

        /// <summary>
        ///進化にかかる値段
        /// </summary>
        public int Price { get; set; }
    }

    /// <summary>
    /// 進化の必要値段（キャラ毎）
    /// </summary>
    public class EvolutionCharacterPriceMasterDto
    {
        /// <summary>
        /// キャラクター
        /// </summary>
        public int CharacterId { get; set; }

        /// <summary>
        ///進化にかかる値段
        /// </summary>
        public int Price { get; set; }
    }
}
