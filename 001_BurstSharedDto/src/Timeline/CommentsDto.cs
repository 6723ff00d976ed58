namespace Burst.Shared.Dto.Timeline
{
    /// <summary>
    /// Page echoes the requested page so the client can place these comments.
    /// </summary>
    public class CommentsDto
    {
        /// <summary>
        /// ページ
        /// </summary>
        public int Page { get; set; }
        /// <summary>
        /// タイムラインコメント
        /// </summary>
        public TimelineCommentDto[] Comments { get; set; }
    }
}
