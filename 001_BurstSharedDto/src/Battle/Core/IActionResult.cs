namespace Burst.Shared.Dto.Battle.Core
{
    /// <summary>
    /// Result of one battle action: how much effect was applied and which status it touched.
    /// </summary>
    public interface IActionResult
    {
        /// <summary>
        /// 効果ポイント
        /// </summary>
        int EffectPoint { get; set; }

        /// <summary>
        /// 効果ステータス
        /// </summary>
        Const.BattleConstBase.StatusType EffectedStatus { get; set; }
    }
}
