using static Burst.Shared.Common.AppCode;

namespace Burst.Shared.Dto.Timeline
{
    /// <summary>
    /// タイムラインの新規ポストパラメータ
    /// </summary>
    public class AddEntryParameter
    {
        /// <summary>
        /// タイムライン保有者のUID
        /// </summary>
        public int Uid { get; set; }

        /// <summary>
        /// 投稿カテゴリ
        /// </summary>
        public TimelineEntryCategory EntryCategory { get; set; }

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

        /// <summary>
        /// 共有するエントリーID
        /// </summary>
        public long? ShareEntryId { get; set; }
    }
}
