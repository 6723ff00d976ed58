/*
 * Places the chase exclamation mark and the success marker at the parent position of the
 * character, matching the parent-based anchors the motion class uses for parts.
 */
using Assets.Scripts.Components.Common;
using UniRx;
using UnityEngine;

namespace Assets.Scripts.Core.Battle.BattleCore.GvGFirst
{
    public class GvGFirstChaseAction : ChaseAction
    {
        public GvGFirstChaseAction(int totalPerfectCount) : base(totalPerfectCount)
        {
        }

        protected override Vector3 ExclamationPosition(AbstractCharacterController targetCharacterController)
        {
            return targetCharacterController.transform.parent.position;
        }

        protected override Vector3 SuccessPosition(AbstractCharacterController characterController)
        {
            return characterController.transform.parent.position;
        }
    }
}
