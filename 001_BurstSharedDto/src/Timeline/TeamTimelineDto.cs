namespace Burst.Shared.Dto.Timeline
{
    /// <summary>
    /// チームの持つタイムラインのDto
    /// </summary>
    public class TeamTimelineDto
    {
        /// <summary>
        /// チームID
        /// </summary>
        public long TeamId { get; set; }

        /// <summary>
        /// チーム名
        /// </summary>
        public string Teamname { get; set; }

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
