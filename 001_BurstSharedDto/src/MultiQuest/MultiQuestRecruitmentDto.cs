using Burst.Shared.Dto.Quest;

namespace Burst.Shared.Dto.MultiQuest
{
    /// <summary>
    /// Recruitment data for a multi-player quest. The host name and quest master travel with it so
    /// the receiver needs fewer master lookups.
    /// </summary>
    public class MultiQuestRecruitmentDto
    {
        /// <summary>
        /// ホストUid
        /// </summary>
        public int HostUid { get; set; }
        /// <summary>
        /// 緯度
        /// </summary>
        public double Latitude { get; set; }
        /// <summary>
        /// 経度
        /// </summary>
        public double Longitude { get; set; }
        /// <summary>
        /// 合言葉
        /// </summary>
        public string PassCode { get; set; }
        /// <summary>
        /// ソケットサーバーURL
        /// </summary>
        public string SocketServerUrl { get; set; }
        // 以下はマスタアクセスを減らすために情報を加えた
        /// <summary>
        /// ホスト名
        /// </summary>
        public string HostName { get; set; }
        /// <summary>
        /// クエストマスタ
        /// </summary>
        public QuestMasterDto QuestMaster { get; set; }
    }
}
