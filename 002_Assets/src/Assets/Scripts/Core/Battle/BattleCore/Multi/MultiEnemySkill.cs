/*
 * Restricts enemy skills in a multiplayer quest to the host. Non-host clients never pass
 * CanExecute, draw no skill, and end the turn-change routine at once, while the host runs the base
 * behavior.
 */
using System.Collections;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Components.MultiQuestSceneName;

namespace Assets.Scripts.Core.Battle.BattleCore.Multi
{
    public class MultiEnemySkill : EnemySkill
    {
        public MultiEnemySkill()
        {
        }

        private bool IsHost
        {
            get
            {
                return SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Room.IsHost;
            }
        }

        public override bool CanExecute
        {
            get
            {
                // ホストのみ判定可能
                return SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Room.IsHost
                    && base.CanExecute;
            }
        }


        public override bool TryDrawExecuteSkill()
        {
            if (!this.IsHost)
            {
                return false;
            }

            return base.TryDrawExecuteSkill();
        }

        public override IEnumerator ExecuteTurnChangeRoutine()
        {
            if (!this.IsHost)
            {
                yield break;
            }

            // The host runs the base routine through BattleManager and waits until it finishes.
            yield return this.BattleManager.StartCoroutine(base.ExecuteTurnChangeRoutine());
        }
    }
}
