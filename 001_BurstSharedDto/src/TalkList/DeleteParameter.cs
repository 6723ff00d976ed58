namespace Burst.Shared.Dto.TalkList
{
    /// <summary>
    /// トランザクション削除パラメータ
    /// </summary>
    public class DeleteParameter
    {
        /// <summary>
        /// トランザクションNo
        /// </summary>
        public long Id { get; set; }
    }
}
