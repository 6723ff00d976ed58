/*
 * Runs a buffer-link stage gimmick in a multiplayer room with the same turn-change handshake as
 * the count-down gimmick. The host runs the change and relays it, the guest replays it on receipt,
 * both report ready, and the sender waits on a flag set by ReceiveCompleteStageGimmick. Only the
 * turn-change steps and the completion flag are overridden here.
 */
using System;
using System.Collections;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Components.MultiQuestSceneName.PhotonVersion;
using Assets.Scripts.Core.Battle.BattleCore.StageGimmicks.EnemyLink;
using Assets.Scripts.Core.Battle.BattleCore.Yielder;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;
using UniRx;

namespace Assets.Scripts.Core.Battle.BattleCore.Multi.StageGimmicks.EnemyLink
{
    /// <summary>
    /// Multiplayer buffer link gimmick. The host executes the turn change first and relays it; the guest
    /// replays the same turn side on receipt, as the other multiplayer gimmicks do.
    /// </summary>
    public class MultiGimmickBufferLink : GimmickBufferLink
    {
        public MultiGimmickBufferLink(StageGimmickMasterDto stageGimmickMaster) : base(stageGimmickMaster)
        {
        }

        public override IEnumerator SendExecuteTurnChangeRoutine(IObserver<Unit> observer, CancellationToken cancel, BattleConstBase.PlayerType playerType)
        {
            var stageGimmick = BattleManager.Battle.StageGimmick;

            // The guest skips this block and waits below until the completion arrives.
            if (SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Room.IsHost)
            {
                if (playerType == BattleConstBase.PlayerType.Player)
                {
                    yield return BattleManager.StartCoroutine(stageGimmick.ExecuteChangePlayerTurn(StageGimmickMaster.Id));
                }
                else
                {
                    yield return BattleManager.StartCoroutine(stageGimmick.ExecuteChangeEnemyTurn(StageGimmickMaster.Id));
                }

                // Checked after the change so that a cancel stops the relay; the observer then
                // gets neither OnNext nor OnCompleted.
                if (cancel.IsCancellationRequested)
                {
                    yield break;
                }
                stageGimmick.SendExecuteTurnChangeRoutine(StageGimmickMaster.Id, playerType);
            }

            while (!IsCompletedStageGimmick)
            {
                if (cancel.IsCancellationRequested)
                {
                    yield break;
                }
                // Polls every 0.1 seconds rather than waiting on an event.
                yield return BattleYielders.WaitForSeconds(0.1f);
            }

            // Reset before signalling so that the flag left from this turn cannot end the next
            // wait early.
            IsCompletedStageGimmick = false;
            observer.OnNext(Unit.Default);
            observer.OnCompleted();
        }

        public override IEnumerator ReceiveExecuteTurnChangeRoutine(StageGimmickExecution stageGimmickExecution)
        {
            var stageGimmick = BattleManager.Battle.StageGimmick;

            // The host skips the replay because it already ran the change before relaying it.
            if (!SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Room.IsHost)
            {
                if (stageGimmickExecution.PlayerType == BattleConstBase.PlayerType.Player)
                {
                    yield return BattleManager.StartCoroutine(stageGimmick.ExecuteChangePlayerTurn(StageGimmickMaster.Id));
                }
                else
                {
                    yield return BattleManager.StartCoroutine(stageGimmick.ExecuteChangeEnemyTurn(StageGimmickMaster.Id));
                }
            }

            // Sent by host and guest alike once their side of the change is done.
            stageGimmick.SendReadyStageGimmick(StageGimmickMaster.Id);
        }

        public override void ReceiveCompleteStageGimmick()
        {
            // Sets the flag that the sending coroutine polls; it stays true until that coroutine
            // clears it.
            IsCompletedStageGimmick = true;
        }
    }
}
