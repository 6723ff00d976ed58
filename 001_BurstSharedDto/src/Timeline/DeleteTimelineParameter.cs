namespace Burst.Shared.Dto.Timeline
{
    /// <summary>
    /// タイムラインアイテムの削除パラメータ
    /// </summary>
    public class DeleteTimelineParameter
    {
        /// <summary>
        /// 削除対象ID
        /// </summary>
        public long Id { get; set; }
    }
}
