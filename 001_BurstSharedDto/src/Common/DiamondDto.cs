/*
 * Holds a user's free and paid diamond counts and exposes them both as tokens and as a
 * space-joined string.
 */
using System.Linq;

namespace Burst.Shared.Dto.Common
{
    /// <summary>
    /// ダイヤモンド
    /// </summary>
    public class DiamondDto : IPostParameter, IApiResultDto
    {
        /// <summary>
        /// フリーメダル（ARだと有償扱い）
        /// </summary>
        public int FreeDiamond { get; set; }

        /// <summary>
        /// 課金ダイヤ
        /// </summary>
        public int PaidDiamond { get; set; }

        public override string ToString()
        {
            return string.Join(" ", TokenProperties().Where(x => x != null).Select(x => x.ToString()).ToArray());
        }

        public object[] TokenProperties()
        {
            // Order is FreeDiamond then PaidDiamond, and ToString prints the same two numbers in
            // that order.
            return new object[]
            {
                FreeDiamond,
                PaidDiamond
            };
        }
    }
}
