/*
 * Runs a sphere stage gimmick's turn change in multiplayer. The host runs the change and then
 * sends the guest the Id, the player type and the deck positions of MasterCharacterControllers. On
 * receipt the guest rebuilds the player-turn or enemy-turn effect from those positions and then
 * reports ready. Both sides poll IsCompletedStageGimmick, which ReceiveCompleteStageGimmick sets,
 * and clear it once the wait ends. When SphereCount is 0, both sides empty
 * MasterCharacterControllers.
 */
using System;
using System.Collections;
using System.Linq;
using Assets.Scripts.Components;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Components.MultiQuestSceneName;
using Assets.Scripts.Components.MultiQuestSceneName.PhotonVersion;
using Assets.Scripts.Core.Battle.BattleCore.StageGimmicks;
using Assets.Scripts.Core.Battle.BattleCore.StageGimmicks.Sphere;
using Assets.Scripts.Core.Battle.BattleCore.Yielder;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;
using UniRx;
using UnityEngine;

namespace Assets.Scripts.Core.Battle.BattleCore.Multi.StageGimmicks.Sphere
{
    public class MultiGimmickSphere : GimmickSphere
    {
        public MultiGimmickSphere(StageGimmickMasterDto stageGimmickMaster) : base(stageGimmickMaster)
        {
        }

        public override IEnumerator SendExecuteTurnChangeRoutine(IObserver<Unit> observer, CancellationToken cancel, BattleConstBase.PlayerType playerType)
        {
            var stageGimmick = BattleManager.Battle.StageGimmick;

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
                    yield break;
                }
                // ゲスト送信
                var masterDeckPositions = MasterCharacterControllers.Select(x => (int) x.Character.DeckPosition).ToArray();
                // The positions are taken after the host's own run and before the zero-sphere
                // clear below, so the guest gets the list as the run left it; DeckPosition values
                // travel as ints.
                stageGimmick.SendExecuteTurnChangeRoutine(StageGimmickMaster.Id, playerType, masterDeckPositions);
            }
            // ホスト、ゲスト共通
            // 球残存数0の場合リストをクリアしてしまう。（シールドを張ったキャラを取得することは無いので問題なし）
            if (SphereCount == 0)
            {
                // On the host this runs after the send above, so clearing here does not change
                // what the guest received.
                MasterCharacterControllers = new AbstractCharacterController[0];
            }

            // 処理終了待ち
            while (!IsCompletedStageGimmick)
            {
                // キャンセル確認
                if (cancel.IsCancellationRequested)
                {
                    yield break;
                }
                // Polls every 0.1 seconds with no timeout until the flag is set or cancellation is
                // requested.
                yield return BattleYielders.WaitForSeconds(0.1f);
            }

            // Cleared before signalling so the next turn waits for a fresh completion.
            IsCompletedStageGimmick = false;
            observer.OnNext(Unit.Default);
            observer.OnCompleted();
        }

        /// <summary>
        /// Only the guest rebuilds the effect here, since the host already ran it in
        /// SendExecuteTurnChangeRoutine; both sides then report ready.
        /// </summary>
        public override IEnumerator ReceiveExecuteTurnChangeRoutine(StageGimmickExecution stageGimmickExecution)
        {
            var stageGimmick = BattleManager.Battle.StageGimmick;

            // ゲスト受信
            if (!SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Room.IsHost)
            {
                // プレイヤーの攻撃時（敵からのバフ解除処理）
                if (stageGimmickExecution.PlayerType == BattleConstBase.PlayerType.Player)
                {
                    // プレイヤーターン
                    if (stageGimmickExecution.MasterDeckPositions != null 
                        && stageGimmickExecution.MasterDeckPositions.Any())
                    {
                        // Turns the ints back into DeckPosition, undoing the (int) cast the host
                        // applied when sending.
                        var masterDeckPositions = stageGimmickExecution.MasterDeckPositions.Cast<DeckPosition>().ToArray();

                        // シールド球付きであった場合のみ実行対象に
                        if (SphereEffects.Any())
                        {
                            // Only when SphereEffects has entries: the enemy-side handling runs
                            // first, then a 0.1-second pause, and only then the player-side call
                            // below.
                            yield return BattleManager.StartCoroutine(OnChangeEnemyTurn(StageGimmickMaster.Id));
                            yield return BattleYielders.WaitForSeconds(0.1f);
                        }
                        // Runs whenever positions arrived, with or without sphere effects; a
                        // player turn with null or empty positions does nothing locally but still
                        // reports ready.
                        OnChangePalyerTurn(masterDeckPositions);

                    }
                }
                else
                {
                    // エネミーターン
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
