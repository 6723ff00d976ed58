namespace Burst.Shared.Dto.TalkList
{
    /// <summary>
    /// 会話登録パラメータ
    /// </summary>
    public class AddParameter
    {
        /// <summary>
        /// 会話受信相手UID
        /// </summary>
        public int TargetUid { get; set; }

        /// <summary>
        /// 会話文章
        /// </summary>
        public string SpeechText { get; set; }
    }
}
