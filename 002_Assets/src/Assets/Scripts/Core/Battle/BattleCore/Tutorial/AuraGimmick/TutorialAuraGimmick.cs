/*
 * Aura gimmick for tutorial battles that never fires: TryDrawAuraGimmick always returns false. The
 * cast turn and effect counts still go to the base constructor unchanged.
 */
using System.Collections.Generic;
using Burst.Shared.Dto.Battle.Const;

namespace Assets.Scripts.Core.Battle.BattleCore.Tutorial.AuraGimmick
{
    public class TutorialAuraGimmick : Assets.Scripts.Core.Battle.BattleCore.AuraGimmicks.AuraGimmick
    {
        public TutorialAuraGimmick(
            int currentCastTurn,
            Dictionary<BattleConstBase.AuraGimmickCategory, int> effectCounts)
            : base(currentCastTurn, effectCounts)
        {
        }

        /// <summary>
        /// オーラ発動 .
        /// </summary>
        /// <returns>発動有無</returns>
        public override bool TryDrawAuraGimmick()
        {
            return false;
        }
    }
}
