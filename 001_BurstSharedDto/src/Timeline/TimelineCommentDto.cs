using System;

using static Burst.Shared.Common.AppCode;

namespace Burst.Shared.Dto.Timeline
{
    /// <summary>
    /// タイムラインの投稿先コメントDto
    /// </summary>
    public class TimelineCommentDto
    {
        /// <summary>
        /// コメントID
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// 対象の投稿ID
        /// </summary>
        public long TargetEntryId { get; set; }

        /// <summary>
        /// コメント投稿ユーザーのID
        /// </summary>
        public int Uid { get; set; }

        /// <summary>
        /// コメント投稿ユーザーのランク
        /// </summary>
        public int Rank { get; set; }

        /// <summary>
        /// コメント投稿ユーザーの名前
        /// </summary>
        public string Nickname { get; set; }

        /// <summary>
        /// 投稿日時
        /// </summary>
        public DateTime AddTime { get; set; }

        /// <summary>
        /// リーダーキャラID
        /// </summary>
        public int LeaderCharacterId { get; set; }

        /// <summary>
        /// エレメント属性
        /// </summary>
        public ElementType Element { get; set; }

        /// <summary>
        /// アタッチメントタイプ
        /// </summary>
        public TimelineAttachmentCategory AttachmentCategory { get; set; }

        /// <summary>
        /// コメント内容
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 添付物
        /// </summary>
        public TimelineAttachmentDto Attachment { get; set; }

    }
}
