/*
 * Runs the full-barrier stage gimmick's turn change in a networked multiplayer battle. The host
 * executes the player or enemy turn change locally, then broadcasts it along with the deck
 * positions of the master characters. The receive routine replays that on non-host clients, and
 * every client then reports ready. The send routine polls a shared completion flag that
 * ReceiveCompleteStageGimmick sets. It clears the flag again before notifying its observer.
 */
using System;
using System.Collections;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Components.MultiQuestSceneName.PhotonVersion;
using Assets.Scripts.Core.Battle.BattleCore.StageGimmicks.Barrier;
using Assets.Scripts.Core.Battle.BattleCore.Yielder;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;
using UniRx;

namespace Assets.Scripts.Core.Battle.BattleCore.Multi.StageGimmicks.Barrier
{
    public class MultiGimmickFullBarrier : GimmickFullBarrier
    {
        public MultiGimmickFullBarrier(StageGimmickMasterDto stageGimmickMaster) : base(stageGimmickMaster)
        {
        }

        public override IEnumerator SendExecuteTurnChangeRoutine(IObserver<Unit> observer, CancellationToken cancel,
            BattleConstBase.PlayerType playerType)
        {
            var stageGimmick = BattleManager.Battle.StageGimmick;
            var multiQuestPhotonManager = SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance;
            if (multiQuestPhotonManager.Room.IsHost)
            {
                // Only the host runs the turn change before broadcasting, so the sent master
                // positions reflect the post-change state.
                yield return BattleManager.StartCoroutine(playerType == BattleConstBase.PlayerType.Player
                    ? stageGimmick.ExecuteChangePlayerTurn(StageGimmickMaster.Id)
                    : stageGimmick.ExecuteChangeEnemyTurn(StageGimmickMaster.Id));

                // Deck positions are sent as ints, and the receiver casts them back to
                // DeckPosition.
                var masterDeckPositions = MasterCharacterControllers
                    .Select(x => (int) x.Character.DeckPosition).ToArray();
                stageGimmick.SendExecuteTurnChangeRoutine(StageGimmickMaster.Id, playerType, masterDeckPositions, false);
            }

            if (BarrierCount == 0) MasterCharacterControllers = new AbstractCharacterController[] { };

            while (!IsCompletedStageGimmick)
            {
                // Cancelling ends the routine without signalling the observer and leaves the
                // completion flag untouched.
                if (cancel.IsCancellationRequested) yield break;
                yield return BattleYielders.WaitForSeconds(0.1f);
            }

            // The flag is reset before notifying, so the next turn change waits for a fresh
            // completion message.
            IsCompletedStageGimmick = false;
            observer.OnNext(Unit.Default);
            observer.OnCompleted();
        }

        public override IEnumerator ReceiveExecuteTurnChangeRoutine(StageGimmickExecution stageGimmickExecution)
        {
            var stageGimmick = BattleManager.Battle.StageGimmick;
            var multiQuestPhotonManager = SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance;
            if (!multiQuestPhotonManager.Room.IsHost)
            {
                if (stageGimmickExecution.PlayerType == BattleConstBase.PlayerType.Player)
                {
                    // A null or empty position list skips the player-side update entirely.
                    if (stageGimmickExecution.MasterDeckPositions != null &&
                        stageGimmickExecution.MasterDeckPositions.Any())
                    {
                        var masterDeckPositions = stageGimmickExecution.MasterDeckPositions
                            .Cast<DeckPosition>().ToArray();
                        OnChangePalyerTurn(masterDeckPositions);
                    }
                }
                else
                {
                    yield return BattleManager.StartCoroutine(
                        BattleManager.Battle.StageGimmick.ExecuteChangeEnemyTurn(StageGimmickMaster.Id));
                }
            }

            // Reached by host and guests alike, after any enemy turn change has finished.
            stageGimmick.SendReadyStageGimmick(StageGimmickMaster.Id);
        }

        public override void ReceiveCompleteStageGimmick()
        {
            IsCompletedStageGimmick = true;
        }
    }
}
