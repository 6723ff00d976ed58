using System;

namespace Burst.Shared.Dto.TalkList
{
    /// <summary>
    /// 1会話平文バイナリ化後DTO
    /// </summary>
    public class TalkListSpeechDto
    {
        /// <summary>
        /// SpeechServiceが決めたユニークなID trans del時のWHERE句に使用
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// 会話先Uid
        /// </summary>
        public int TargetUid { get; set; }

        /// <summary>
        /// 会話者Uid
        /// </summary>
        public int SpeechUid { get; set; }

        /// <summary>
        /// 会話の日時
        /// </summary>
        public DateTime SpeechTime { get; set; }

        /// <summary>
        /// 会話文章
        /// </summary>
        public string SpeechText { get; set; }

        /// <summary>
        /// スタンプID
        /// </summary>
        public int? StampId { get; set; }

        /// <summary>
        /// 未読フラグ
        /// </summary>
        public bool Unread { get; set; }
    }
}
