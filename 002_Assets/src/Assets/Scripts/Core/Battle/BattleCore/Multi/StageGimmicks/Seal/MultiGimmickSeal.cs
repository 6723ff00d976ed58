/*
 * Runs a seal stage gimmick's turn change in multiplayer. The host runs the change for the given
 * side and then forwards the Id and player type to the guest. The guest replays the same change
 * when the execution arrives, and both sides then report ready. Both sides poll the
 * IsCompletedStageGimmick flag, which ReceiveCompleteStageGimmick sets; it is cleared after each
 * wait so that each turn waits on its own completion.
 */
using System;
using System.Collections;
using Assets.Scripts.Components;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Components.MultiQuestSceneName;
using Assets.Scripts.Components.MultiQuestSceneName.PhotonVersion;
using Assets.Scripts.Core.Battle.BattleCore.StageGimmicks;
using Assets.Scripts.Core.Battle.BattleCore.StageGimmicks.Seal;
using Assets.Scripts.Core.Battle.BattleCore.Yielder;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;
using UniRx;
using UnityEngine;

namespace Assets.Scripts.Core.Battle.BattleCore.Multi.StageGimmicks.Seal
{
    public class MultiGimmickSeal : GimmickSeal
    {
        public MultiGimmickSeal(StageGimmickMasterDto stageGimmickMaster) : base(stageGimmickMaster)
        {
        }

        public override IEnumerator SendExecuteTurnChangeRoutine(IObserver<Unit> observer, CancellationToken cancel, BattleConstBase.PlayerType playerType)
        {
            var stageGimmick = BattleManager.Battle.StageGimmick;

            // IsHost decides which side runs the change first; a guest skips to the wait and runs
            // the change only through ReceiveExecuteTurnChangeRoutine.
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
                    // Returning here skips the send to the guest and leaves the observer without
                    // OnNext or OnCompleted.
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
                // Polls every 0.1 seconds with no timeout; only the flag or a cancellation ends
                // the loop.
                yield return BattleYielders.WaitForSeconds(0.1f);
            }

            // Cleared before signalling so the next turn change does not finish at once on a stale
            // flag.
            IsCompletedStageGimmick = false;
            observer.OnNext(Unit.Default);
            observer.OnCompleted();
        }

        /// <summary>
        /// The host skips the replay because it already ran the change in
        /// SendExecuteTurnChangeRoutine; on the guest, ready is reported only after the replayed
        /// coroutine has finished.
        /// </summary>
        public override IEnumerator ReceiveExecuteTurnChangeRoutine(StageGimmickExecution stageGimmickExecution)
        {
            var stageGimmick = BattleManager.Battle.StageGimmick;

            // ゲスト受信
            // 処理開始
            if (!SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Room.IsHost)
            {
                // Uses the player type carried in the execution, so the guest takes the same
                // Player or Enemy branch the host ran.
                if (stageGimmickExecution.PlayerType == BattleConstBase.PlayerType.Player)
                {
                    yield return BattleManager.StartCoroutine(BattleManager.Battle.StageGimmick.ExecuteChangePlayerTurn(StageGimmickMaster.Id));
                }
                else
                {
                    yield return BattleManager.StartCoroutine(BattleManager.Battle.StageGimmick.ExecuteChangeEnemyTurn(StageGimmickMaster.Id));
                }
            }

            // ホスト、ゲスト共通
            stageGimmick.SendReadyStageGimmick(StageGimmickMaster.Id);
        }

        public override void ReceiveCompleteStageGimmick()
        {
            IsCompletedStageGimmick = true;
        }
    }
}
