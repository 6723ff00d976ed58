/*
 * Chase action for the second GvG round that keeps the base perfect-count bookkeeping but never
 * draws a chance chase, as TryDrawChanceChaseAction always returns false.
 */
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Battle.BattleCore.Yielder;
using Assets.Scripts.EnumValues;
using Burst.Shared.Dto.Battle.Core;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Core.Battle.BattleCore.GvGSecond
{
    public class GvGSecondChaseAction : ChaseAction
    {
        public GvGSecondChaseAction(int totalPerfectCount)
            : base(totalPerfectCount)
        {
        }

        public override bool TryDrawChanceChaseAction()
        {
            return false;
        }
    }
}
