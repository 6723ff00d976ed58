/*
 * Pause behaviour for this battle mode: CaneExecute is always false and Initialize does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Core.Battle.BattleCore.GvGFirst
{
    public class GvGFirstBattlePause : BattlePause
    {
        public GvGFirstBattlePause(UIPauseController controller) : base(controller)
        {
        }

        public override bool CaneExecute => false;
        public override void Initialize() { }
    }
}
