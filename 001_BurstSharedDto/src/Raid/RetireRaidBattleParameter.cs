/*
 * Request to retire from a raid battle partway through, naming the raid record. RaidId is used for
 * both the log line and the token value.
 */
using System.Linq;


namespace Burst.Shared.Dto.Raid
{
    /// <summary>
    /// 途中リタイアParameter
    /// </summary>
    public class RetireRaidBattleParameter : IPostParameter
    {
        /// <summary>募集記録ID</summary>
        public long RaidId { get; set; }

        /// <summary>
        /// ログ用ToString
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Prints the record id between start and end markers, joined by spaces.
            return string.Join(" ",
                                "########### RetireRaidBattleParameter Start ###########",
                                string.Format("RaidId:{0}", RaidId),
                                "########### RetireRaidBattleParameter End ###########"
                                );
        }

        /// <summary>
        /// トークン生成時の検証対象プロパティ
        /// </summary>
        /// <returns></returns>
        public object[] TokenProperties()
        {
            // The id is the only token value.
            return new object[] { RaidId };
        }
    }
}
