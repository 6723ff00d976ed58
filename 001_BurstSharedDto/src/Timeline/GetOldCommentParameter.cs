namespace Burst.Shared.Dto.Timeline
{
    /// <summary>
    /// 過去のコメント取得パラメータ
    /// </summary>
    public class GetOldCommentParameter
    {
        /// <summary>
        /// 対象の投稿ID
        /// </summary>
        public long TargetEntryId { get; set; }

        /// <summary>
        /// 既に取得している中で最古のID
        /// </summary>
        public long OldestId { get; set; }
    }
}
