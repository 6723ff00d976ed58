namespace Burst.Shared.Dto.Timeline
{
    /// <summary>
    /// 「いいね」の新規ポストパラメータ
    /// </summary>
    public class AddLikeParameter
    {
        /// <summary>
        /// 対象の投稿ID
        /// </summary>
        public long TargetEntryId { get; set; }
    }
}
