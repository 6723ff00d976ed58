using static Burst.Shared.Common.AppCode;

namespace Burst.Shared.Dto.Gacha
{
    /// <summary>
    /// ガチャ実行用のパラメータ
    /// </summary>
    public class GachaExecuteParameter
    {
        /// <summary>
        /// ガチャ種別
        /// </summary>
        public GachaType GachaType { get; set; }

        /// <summary>
        /// オープンID
        /// </summary>
        public int OpenId { get; set; }

        /// <summary>
        /// 実行回数
        /// </summary>
        public int ExecuteCount { get; set; }

        /// <summary>
        /// ガチャ実行をユニークに識別するためのGUID
        /// </summary>
        public string ExecuteId { get; set; }
    }
}
