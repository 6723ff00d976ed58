namespace Burst.Shared.Dto.Timeline
{
    /// <summary>
    /// ユーザーの持つタイムラインのDto
    /// </summary>
    public class UserTimelineDto
    {
        /// <summary>
        /// ユーザーID
        /// </summary>
        public int Uid { get; set; }

        /// <summary>
        /// ユーザー名
        /// </summary>
        public string Nickname { get; set; }

        /// <summary>
        /// 投稿の一覧
        /// </summary>
        public TimelineEntryDto[] EntryList { get; set; }

        /// <summary>
        /// 投稿数（総数で把握するためページネーション非対応）
        /// </summary>
        public int TotalCount { get; set; }
    }
}
