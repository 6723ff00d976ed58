/*
 * Runs a phase-change stage gimmick's turn change in multiplayer. The host runs the change
 * locally, then forwards it to the guest, and both sides poll IsCompletedStageGimmick until
 * ReceiveCompleteStageGimmick sets it. When a forwarded execution arrives, either side only
 * reports ready for this gimmick Id and runs nothing itself. The flag is cleared after each wait
 * so the next turn waits again.
 */
using System;
using System.Collections;
using Assets.Scripts.Components;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Components.MultiQuestSceneName;
using Assets.Scripts.Components.MultiQuestSceneName.PhotonVersion;
using Assets.Scripts.Core.Battle.BattleCore.StageGimmicks;
using Assets.Scripts.Core.Battle.BattleCore.StageGimmicks.PhaseChange;
using Assets.Scripts.Core.Battle.BattleCore.Yielder;
using Burst.Shared.Dto;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;
using UniRx;
using UnityEngine;

namespace Assets.Scripts.Core.Battle.BattleCore.Multi.StageGimmicks.PhaseChange
{
    public class MultiGimmickPhaseChange : GimmickPhaseChange
    {
        public MultiGimmickPhaseChange(StageGimmickMasterDto stageGimmickMaster) : base(stageGimmickMaster)
        {
        }

        public override IEnumerator SendExecuteTurnChangeRoutine(IObserver<Unit> observer, CancellationToken cancel, BattleConstBase.PlayerType playerType)
        {
            var stageGimmick = BattleManager.Battle.StageGimmick;

            // Only the host starts the change; a guest goes straight to the wait below.
            if (SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Room.IsHost)
            {
                // ホスト
                // 処理開始
                if (playerType == BattleConstBase.PlayerType.Player)
                {
                    yield return BattleManager.StartCoroutine(stageGimmick.ExecuteChangePlayerTurn(StageGimmickMaster.Id));
                }
                else
                {
                    yield return BattleManager.StartCoroutine(stageGimmick.ExecuteChangeEnemyTurn(StageGimmickMaster.Id));
                }

                // キャンセル確認
                if (cancel.IsCancellationRequested)
                {
                    // Leaving here skips the send to the guest and never signals the observer, so
                    // the subscriber gets neither a value nor completion.
                    yield break;
                }

                // ゲスト送信
                stageGimmick.SendExecuteTurnChangeRoutine(StageGimmickMaster.Id, playerType);
            }

            // ホスト、ゲスト共通
            // 処理終了待ち
            while (!IsCompletedStageGimmick)
            {   
                // キャンセル確認
                if (cancel.IsCancellationRequested)
                {
                    yield break;
                }
                // Polls every 0.1 seconds with no timeout, so the wait lasts until the flag is set
                // or cancellation is requested.
                yield return BattleYielders.WaitForSeconds(0.1f);
            }

            // Cleared before signalling so the next turn change waits for a new completion instead
            // of passing straight through.
            IsCompletedStageGimmick = false;
            observer.OnNext(Unit.Default);
            observer.OnCompleted();
        }

        /// <summary>
        /// Neither host nor guest replays the change here; the guest's side of the phase change is
        /// only the ready report.
        /// </summary>
        public override IEnumerator ReceiveExecuteTurnChangeRoutine(StageGimmickExecution stageGimmickExecution)
        {
            var stageGimmick = BattleManager.Battle.StageGimmick;

            // ホスト、ゲスト共通
            stageGimmick.SendReadyStageGimmick(StageGimmickMaster.Id);
            yield break;
        }

        public override void ReceiveCompleteStageGimmick()
        {
            IsCompletedStageGimmick = true;
        }
    }
}
