/*
 * Arena variant of AuraGimmick that hands the turn and effect counts to the base constructor but
 * never draws an aura gimmick.
 */
using System.Collections.Generic;
using Assets.Scripts.Core.Battle.BattleCore.AuraGimmicks;

namespace Assets.Scripts.Core.Battle.BattleCore.Arena
{
    public class ArenaAuraGimmick : AuraGimmick
    {
        public ArenaAuraGimmick(int currentCastTurn, Dictionary<Burst.Shared.Dto.Battle.Const.BattleConstBase.AuraGimmickCategory, int> effectCounts) 
            : base(currentCastTurn, effectCounts)
        {
        }

        public override bool TryDrawAuraGimmick()
        {
            // Always false, so no aura gimmick is drawn in the arena.
            return false;
        }
    }
}
