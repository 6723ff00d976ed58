using static Burst.Shared.Common.AppCode;

namespace Burst.Shared.Dto.Timeline
{
    /// <summary>
    /// コメントの新規ポストパラメータ
    /// </summary>
    public class AddCommentParameter
    {
        /// <summary>
        /// 対象の投稿ID
        /// </summary>
        public long TargetEntryId { get; set; }

        /// <summary>
        /// アタッチメントタイプ
        /// </summary>
        public TimelineAttachmentCategory AttachmentCategory { get; set; }

        /// <summary>
        /// 投稿内容
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 添付物パラメータ型
        /// </summary>
        public AttachmentParameter Attachment { get; set; }
    }
}
