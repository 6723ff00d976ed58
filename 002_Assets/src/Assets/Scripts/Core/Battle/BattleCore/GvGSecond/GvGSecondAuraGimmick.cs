/*
 * Aura gimmick for the second GvG round that keeps the base class's cast turn and effect counts
 * but never draws an aura, since TryDrawAuraGimmick always reports false.
 */
using System.Collections.Generic;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Battle.BattleCore.AuraGimmicks;
using UnityEngine;

namespace Assets.Scripts.Core.Battle.BattleCore.GvGSecond
{
    public class GvGSecondAuraGimmick : AuraGimmick
    {
        public GvGSecondAuraGimmick(
            int currentCastTurn,
            Dictionary<Burst.Shared.Dto.Battle.Const.BattleConstBase.AuraGimmickCategory, int> effectCounts) 
            : 
            base(currentCastTurn, effectCounts)
        {
        }

        public override bool TryDrawAuraGimmick()
        {
            return false;
        }

    }
}
