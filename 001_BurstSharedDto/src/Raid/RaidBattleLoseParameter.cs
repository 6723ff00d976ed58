/*
 * Request naming the raid record whose defeat is being processed. Only RaidId is logged and used
 * for the token.
 */
using System.Linq;

namespace Burst.Shared.Dto.Raid
{
    /// <summary>
    /// 敗戦処理DTO
    /// </summary>
    public class RaidBattleLoseParameter : IPostParameter
    {
        /// <summary>募集記録ID</summary>
        public long RaidId { get; set; }

        /// <summary>
        /// ログ用ToString
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // With one piece, Join returns just that piece, for example "RaidId:42", with no start
            // or end markers.
            return string.Join(" ",
                                string.Format("RaidId:{0}", RaidId)
                                );
        }

        /// <summary>
        /// トークン生成時の検証対象プロパティ
        /// </summary>
        /// <returns></returns>
        public object[] TokenProperties()
        {
            // The single token value is the record id.
            return new object[] { RaidId };
        }
    }
}
