/*
 * Restricts enemy attacks in a multiplayer quest to the room host: CanExecute is true only when
 * this client is the host and the base class also allows the attack.
 */
using Assets.Scripts.Components.Common;
using Assets.Scripts.Components.MultiQuestSceneName;

namespace Assets.Scripts.Core.Battle.BattleCore.Multi
{
    public class MultiEnemyAttack : EnemyAttack
    {
        public MultiEnemyAttack() { }

        public override bool CanExecute
        {
            get
            {
                return SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Room.IsHost
                    && base.CanExecute;
            }
        }
    }
}
