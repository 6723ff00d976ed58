/*
 * Multiplayer pause whose CaneExecute always returns false and whose Initialize does nothing.
 */
using Assets.Scripts.Components.Common;

namespace Assets.Scripts.Core.Battle.BattleCore.Multi
{
    public class MultiBattlePause : BattlePause
    {
        public MultiBattlePause(UIPauseController controller) : base(controller)
        {
        }

        public override bool CaneExecute => false;

        public override void Initialize()
        {
        }
    }
}
