/*
 * Adapts the burst attack state to multiplayer rooms. Turn changing is blocked while a burst
 * attack is still available to the turn's player. A cancel set locally is broadcast over Photon,
 * and other clients apply it when it arrives. Only the turn owner may cancel. The other clients
 * take the cancel from the network instead, so each side sets it exactly once.
 */
using System.Linq;
using Assets.Scripts.Components.Common;
using Burst.Shared.Dto.MultiQuest;
using UniRx;

namespace Assets.Scripts.Core.Battle.BattleCore.Multi
{
    public class MultiBurstAttackState : BurstAttackState
    {
        public MultiBurstAttackState(BattleManager battleManager, int maxContinueCount) : base(battleManager, maxContinueCount)
        {
        }

        public override bool CanTurnChange
        {
            get
            {
                // Returns false only when every condition holds: nothing is executing, the attack
                // is not cancelled, the gauge is full, an enemy is alive, some living attacker can
                // execute with selectable targets, a player is alive, and the turn's user is still
                // in the room.
                return !(!IsExecuting.Value 
                       && !IsCancelBurstAttack.Value
                       && BurstGauge.IsMaxBurstGauge.Value 
                       && BattleManager.Enemies.Any(x => x.Character.IsAlive.Value)
                       && BattleManager.GetAttackCharacterController(chara => chara.BurstAttack != null && chara.Character.IsAlive.Value).Any(chara => chara.BurstAttack.CanExecute 
                       && BattleManager.TargetSelector(BattleManager.Enemies, true).Any ())
                       && BattleManager.Players.Any(chara => chara.Character.IsAlive.Value) 
                       && MultiQuestPhotonManager.Instance.RoomUsers.Values.Any(x => x.Uid == BattleManager.Turn.PlayUserId));
            }
        }
        
        public override void SetCancelBurstAttack(bool isCancel)
        {
            if (isCancel)
            {
                // Non-owners ignore a local cancel; their cancel arrives later through
                // ReceiveCancelBurstAttack.
                if (!SingletonMonoBehaviour<BattleManager>.Instance.Turn.IsMine)
                {
                    return;
                }
                
                base.SetCancelBurstAttack(true);
                // The cancel is broadcast only after it has been set locally.
                this.SendCancelBurstAttack();
            }
            else
            {
                base.SetCancelBurstAttack(false);
            }
        }

        public override void SendCancelBurstAttack()
        {
            MultiQuestPhotonManager.Instance.Events.SendCancelBurstAttack();
        }

        public override void ReceiveCancelBurstAttack(int cancelUid)
        {
            // The turn owner already set the cancel before sending, so its own echo is skipped.
            if (SingletonMonoBehaviour<BattleManager>.Instance.Turn.IsMine)
            {
                return;
            }
            
            base.SetCancelBurstAttack(true);
        }
    }
}
