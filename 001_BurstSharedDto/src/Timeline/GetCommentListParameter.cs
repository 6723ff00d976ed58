namespace Burst.Shared.Dto.Timeline
{
    /// <summary>
    /// コメント取得パラメータ
    /// </summary>
    public class GetCommentListParameter
    {
        /// <summary>
        /// 対象の投稿ID
        /// </summary>
        public long TargetEntryId { get; set; }


        /// <summary>
        /// ページ番号（30コメントずつ送ってくる）
        /// </summary>
        public int Page { get; set; }

        /// <summary>
        /// 最新のIDを送る
        /// </summary>
        public long LatestId { get; set; }
    }
}
