namespace Burst.Shared.Dto.GvG
{
    /// <summary>
    /// 1回戦での参加No情報
    /// </summary>
    public class GvGFirstRoundRoomUserDto
    {
        /// <summary>
        /// ルームId
        /// </summary>
        public long RoomId { get; set; }
        /// <summary>
        /// ホストUniqueUserId
        /// </summary>
        public int HostUid { get; set; }
        /// <summary>
        /// ユーザーID
        /// </summary>
        public int Uid { get; set; }
        /// <summary>
        /// ホストかどうか
        /// </summary>
        public bool IsHost
        {
            // Derived, not stored. It is true only when Uid equals HostUid. With both left at 0 it
            // is also true.
            get { return HostUid == Uid; }
        }
        /// <summary>
        /// ステート状態
        /// </summary>
        public string SceneState { get; set; }
        /// <summary>
        /// ユーザーランク
        /// </summary>
        public int Rank { get; set; }
        /// <summary>
        /// ユーザー名
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// リーダーキャラクターID
        /// </summary>
        public int LeaderCharacterId { get; set; }
    }
}
