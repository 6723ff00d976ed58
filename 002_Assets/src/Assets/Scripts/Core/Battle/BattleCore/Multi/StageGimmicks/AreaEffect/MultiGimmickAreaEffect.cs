/*
 * Keeps an area-effect stage gimmick's turn change in step across clients. On the host,
 * SendExecuteTurnChangeRoutine runs the gimmick's player or enemy turn change, then sends it with
 * the deck positions of the master characters. Every client then polls until
 * ReceiveCompleteStageGimmick sets the completion flag, resets it, and signals the observer once.
 * On other clients, ReceiveExecuteTurnChangeRoutine repeats the work: player turns through
 * OnChangePalyerTurn with the received positions, and enemy turns through ExecuteChangeEnemyTurn.
 * Each client, host included, then reports ready with SendReadyStageGimmick.
 */
using System;
using System.Collections;
using System.Linq;

namespace Assets.Scripts.Core.Battle.BattleCore.Multi.StageGimmicks.AreaEffect
{
    using Components.Common;
    using Core.Battle.BattleCore.StageGimmicks.AreaEffect;
    using Assets.Scripts.Core.Battle.BattleCore.Yielder;
    using static Burst.Shared.Common.AppCode;
    using Burst.Shared.Dto.Battle.Const;
    using Burst.Shared.Dto.Battle.Core;
    using UniRx;

    public class MultiGimmickAreaEffect : GimmickAreaEffect
    {
        public MultiGimmickAreaEffect(StageGimmickMasterDto stageGimmickMaster) : base(stageGimmickMaster)
        {
        }
        //============================================================================
        // 発行側が通信してコンパチになるところ 
        public override IEnumerator SendExecuteTurnChangeRoutine(IObserver<Unit> observer, UniRx.CancellationToken cancel,
                                                                      BattleConstBase.PlayerType playerType)
        {
            var stageGimmick = BattleManager.Battle.StageGimmick;

            if (SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Room.IsHost)
            {
                // ステージギミックのターン開始を同期
                if (playerType == BattleConstBase.PlayerType.Player)
                {
                    yield return BattleManager.StartCoroutine(stageGimmick.ExecuteChangePlayerTurn(StageGimmickMaster.Id));
                }
                else
                {
                    yield return BattleManager.StartCoroutine(stageGimmick.ExecuteChangeEnemyTurn(StageGimmickMaster.Id));
                }

                // Checked after the host's local work, so a cancelled change is never sent.
                if (cancel.IsCancellationRequested) yield break;

                // Deck positions are sent as ints and cast back to DeckPosition on receipt.
                var masterDeckPositions = MasterCharacterControllers.Select(x => (int) x.Character.DeckPosition).ToArray();
                stageGimmick.SendExecuteTurnChangeRoutine(StageGimmickMaster.Id, playerType, masterDeckPositions, false);
            }

            // Polls every 0.1 seconds. On cancellation the observer is left without OnNext or
            // OnCompleted.
            while (!IsCompletedStageGimmick)
            {
                if (cancel.IsCancellationRequested) yield break;
                yield return BattleYielders.WaitForSeconds(0.1f);
            }

            // Reset so the next turn change waits for a new completion.
            IsCompletedStageGimmick = false;
            observer.OnNext(Unit.Default);
            observer.OnCompleted();
        }
        //============================================================================
        // 受け取り側が通信してコンパチになる側
        public override IEnumerator ReceiveExecuteTurnChangeRoutine(Components.MultiQuestSceneName.PhotonVersion.StageGimmickExecution stageGimmickExecution)
        {
            var stageGimmick = BattleManager.Battle.StageGimmick;

            if (!SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Room.IsHost)
            {
                // ステージギミックのターン開始を同期
                if (stageGimmickExecution.PlayerType == BattleConstBase.PlayerType.Player)
                {
                    // A null or empty position list skips the player-turn handling, but ready is
                    // still sent.
                    if (stageGimmickExecution.MasterDeckPositions != null 
                        && stageGimmickExecution.MasterDeckPositions.Any())
                    {
                        var masterDeckPositions = stageGimmickExecution.MasterDeckPositions.Cast<DeckPosition>().ToArray();
                        OnChangePalyerTurn(masterDeckPositions);
                    }
                }
                else
                {
                    yield return BattleManager.StartCoroutine(BattleManager.Battle.StageGimmick.ExecuteChangeEnemyTurn(StageGimmickMaster.Id));
                }
            }

            // The host sends this too, after skipping the replay above.
            stageGimmick.SendReadyStageGimmick(StageGimmickMaster.Id);
        }
        public override void ReceiveCompleteStageGimmick()
        {
            IsCompletedStageGimmick = true;
        }
    }
}
