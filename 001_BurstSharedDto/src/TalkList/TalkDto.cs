using System;
using static Burst.Shared.Common.AppCode;

namespace Burst.Shared.Dto.TalkList
{
    /// <summary>
    /// 1会話プレイヤー平文DTO
    /// </summary>
    public class TalkDto
    {
        /// <summary>
        /// プレイヤーId
        /// </summary>
        public int Uid { get; set; }

        /// <summary>
        /// リーダーキャラクターId
        /// </summary>
        public int LeaderCharacterId { get; set; }

        /// <summary>
        /// リーダーキャラクター属性
        /// </summary>
        /// <remarks>アイコン表示用</remarks>
        public ElementType LeaderCharacterElementType { get; set; }

        /// <summary>
        /// ニックネーム
        /// </summary>
        public string Nickname { get; set; }

        /// <summary>
        /// ランク
        /// </summary>
        public int Rank { get; set; }

        /// <summary>
        /// 最後にログインした時間
        /// </summary>
        public DateTime LastLogin { get; set; }

        /// <summary>
        /// 最新の会話の時間
        /// </summary>
        public DateTime LatestSpeechTime { get; set; }

        /// <summary>
        /// 最新の会話の発言内容
        /// </summary>
        public string LatestSpeechText { get; set; }

        /// <summary>
        /// 未読数
        /// </summary>
        /// <remarks>画面のプレイヤー相手毎の未読数表示用</remarks>
        public int UnreadCount { get; set; }

        /// <summary>
        /// チームメンバーか
        /// </summary>
        public bool IsTeamMember { get; set; }
    }
}
