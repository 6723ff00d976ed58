/*
 * Wraps an array of BattleArithmeticParameter in a struct; copies of the struct share the same
 * array.
 */
namespace Burst.Shared.Dto.Battle.Core
{
    /// <summary>
    /// MultiBattle用BattleArithmeticParameter
    /// </summary>
    public struct MultiBattleArithmeticParameter
    {
        public BattleArithmeticParameter[] BattleArithmeticParameters { get; set; }
    }
}
