/*
 * Result of handling a lost raid battle: the record id, win and time-up flags, and user info. It
 * provides a log string and the ordered values used for token generation.
 */
using System.Linq;
using Burst.Shared.Dto.User;

namespace Burst.Shared.Dto.Raid
{
    /// <summary>
    /// 敗戦処理DTO
    /// </summary>
    public class RaidBattleLoseDto : IApiResultDto
    {
        /// <summary>募集記録ID</summary>
        public long RaidId { get; set; }

        /// <summary>バトルが勝ったかどうか</summary>
        public bool IsWon { get; set; }

        /// <summary>制限時間超過かどうか</summary>
        public bool IsTimeUp { get; set; }

        /// <summary>ユーザー情報</summary>
        public UserInfoDto UserInfo { get; set; }

        /// <summary>
        /// ログ用ToString
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Joins a start marker, each label:value piece and an end marker with spaces. The
            // bools print as True or False. A null UserInfo prints as "UserInfo:", and a non-null
            // one is printed through its own ToString.
            return string.Join(" ",
                                "########### RaidBattleLoseDto Start ###########",
                                string.Format("RaidId:{0}", RaidId),
                                string.Format("IsWon:{0}", IsWon),
                                string.Format("IsTimeUp:{0}", IsTimeUp),
                                string.Format("UserInfo:{0}", UserInfo),
                                "########### RaidBattleLoseDto End ###########"
                                );
        }
        /// <summary>
        /// トークン生成時の検証対象プロパティ
        /// </summary>
        /// <returns></returns>
        public object[] TokenProperties()
        {
            // The order is RaidId, IsWon, IsTimeUp, UserInfo. UserInfo goes in as an object
            // reference and is not flattened.
            return new object[] { RaidId,IsWon,IsTimeUp,UserInfo };
        }
    }
}
