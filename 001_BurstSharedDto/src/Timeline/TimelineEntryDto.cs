using System;

using static Burst.Shared.Common.AppCode;

namespace Burst.Shared.Dto.Timeline
{
    /// <summary>
    /// タイムラインの投稿先Dto
    /// </summary>
    public class TimelineEntryDto
    {
        /// <summary>
        /// 投稿ID
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// 投稿ユーザーのID
        /// </summary>
        public int EntryUid { get; set; }

        /// <summary>
        /// 投稿ユーザーのランク
        /// </summary>
        public int Rank { get; set; }

        /// <summary>
        /// 投稿ユーザーの名前
        /// </summary>
        public string Nickname { get; set; }

        /// <summary>
        /// 投稿日時
        /// </summary>
        public DateTime AddTime { get; set; }

        /// <summary>
        /// 編集日時（クライアントでは使わない見込み）
        /// </summary>
        public DateTime UpdateTime { get; set; }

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
        /// カテゴリ
        /// </summary>
        public TimelineEntryCategory EntryCategory { get; set; }

        /// <summary>
        /// 添付物
        /// </summary>
        public TimelineAttachmentDto Attachment { get; set; }

        /// <summary>
        /// 投稿
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 付いているコメント
        /// </summary>
        public TimelineCommentDto[] Comments { get; set; }

        /// <summary>
        /// 付いているコメントの数
        /// </summary>
        public int CommentCount { get; set; }

        /// <summary>
        /// 付いているシェアの数
        /// </summary>
        public int SharedCount { get; set; }

        /// <summary>
        /// 付いているいいねの数
        /// </summary>
        public int LikeCount { get; set; }

        /// <summary>
        /// 「クリック済みのいいね」か
        /// </summary>
        public bool IsClickedLike { get; set; }

        /// <summary>
        /// シェア対象の記事
        /// </summary>
        public TimelineEntryDto ShareEntry { get; set; }
    }
}
