namespace Burst.Shared.Dto
{
    /// <summary>
    /// アセットバンドルのマスタDTO
    /// </summary>
    public class AssetBundleMasterDto
    {
		/// <summary>
        /// アセットバンドルのパス
        /// </summary>
        public string AssetBundlePath { get; set; }

        /// <summary>
        /// アセット名
        /// </summary>
        public string AssetName { get; set; }

        /// <summary>
        /// バージョンアップ初回の資源ダウンロードの時に必要なモノか
        /// </summary>
        public bool IsFirstDownloads { get; set; }
    }
}
