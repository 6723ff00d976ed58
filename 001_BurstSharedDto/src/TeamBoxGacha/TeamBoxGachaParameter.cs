/*
 * Carries the execution count and gacha ID needed to run a gacha and exposes them as a token
 * array.
 */
namespace Burst.Shared.Dto.TeamBoxGacha
{
    /// <summary>
    /// ガチャ実行に必要な情報
    /// </summary>
    public class TeamBoxGachaParameter : IPostParameter
    {
        /// <summary>
        /// ガチャ実行回数(1or10)
        /// </summary>
        public int ExecuteCount { get; set; }

        /// <summary>
        /// ガチャId
        /// </summary>
        public string ExecuteId { get; set; }

        public object[] TokenProperties()
        {
            // Count comes first, then ID; a null ExecuteId stays in the array as a null entry.
            return new object[]
            {
                ExecuteCount,
                ExecuteId
            };
        }
    }
}
