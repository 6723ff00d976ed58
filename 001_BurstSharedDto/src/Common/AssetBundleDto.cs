namespace Burst.Shared.Dto.Common
{
    /// <summary>
    /// Plain data holder with no token list, so it is not sent as a post parameter.
    /// </summary>
    public class AssetBundleDto
    {
        /// <summary>
        /// ID
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// アセットバンドル名
        /// </summary>
        public string AssetBundleName { get; set; }

        /// <summary>
        /// アセット名
        /// </summary>
        public string AssetName { get; set; }
    }
}
