/*
 * Combines two stage gimmicks into one for multiplayer battles by forwarding each call to the
 * child built from the first or second master. Sending a turn change runs both children side by
 * side and signals the outer observer only after both finish. Received executions go to the child
 * whose master Id matches the execution's StageGimmickId. Count-down calls go only to children
 * whose master category is count-down, and the completion notice goes to both. Every method pairs
 * Gimmick01 with StatgeGimmickMasters[0] and Gimmick02 with StatgeGimmickMasters[1], so those two
 * orders must stay in step.
 */
using System;
using System.Collections;
using System.Linq;
using Assets.Scripts.Components;
using Assets.Scripts.Components.MultiQuestSceneName;
using Assets.Scripts.Components.MultiQuestSceneName.PhotonVersion;
using Assets.Scripts.Core.Battle.BattleCore.StageGimmicks;
using Assets.Scripts.Core.Battle.BattleCore.StageGimmicks.Multiply;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;
using UniRx;
using UnityEngine;

namespace Assets.Scripts.Core.Battle.BattleCore.Multi.StageGimmicks.Multiply
{
    public class MultiGimmickMultiplyGimmick : GimmickMultiplyGimmick
    {
        public MultiGimmickMultiplyGimmick(StageGimmickMasterDto stageGimmickMaster01, StageGimmickMasterDto stageGimmickMaster02) : base(stageGimmickMaster01, stageGimmickMaster02)
        {
        }

        /// <summary>
        /// Runs both child turn-change routines in parallel and resumes only after both have
        /// finished. Each child signals its own observer, and the outer observer is signalled
        /// once both have completed.
        /// </summary>
        public override IEnumerator SendExecuteTurnChangeRoutine(IObserver<Unit> observer, CancellationToken cancel, BattleConstBase.PlayerType playerType)
        {
            // The lambdas get the observer and token that UniRx creates for each inner coroutine,
            // so each child reports to its own observer rather than to the one passed in here.
            var gimmick01 = Observable.FromCoroutine<Unit>((o, c) => Gimmick01.SendExecuteTurnChangeRoutine(o, c, playerType));
            var gimmick02 = Observable.FromCoroutine<Unit>((o, c) => Gimmick02.SendExecuteTurnChangeRoutine(o, c, playerType));

            // WhenAll resumes only once both child observables have completed; if either child
            // never calls OnCompleted, this yield never resumes and the outer observer below is
            // never signalled.
            yield return Observable.WhenAll(new[] { gimmick01, gimmick02 }).StartAsCoroutine();
            observer.OnNext(Unit.Default);
            observer.OnCompleted();
        }

        /// <summary>
        /// The else-if means that when both masters carry the execution's Id, only Gimmick01 runs;
        /// an Id matching neither master makes the routine end at once without doing anything.
        /// </summary>
        public override IEnumerator ReceiveExecuteTurnChangeRoutine(StageGimmickExecution stageGimmickExecution)
        {
            // ステージギミック01
            if (StatgeGimmickMasters[0].Id == stageGimmickExecution.StageGimmickId)
            {
                yield return BattleManager.StartCoroutine(Gimmick01.ReceiveExecuteTurnChangeRoutine(stageGimmickExecution));
            }
            else if (StatgeGimmickMasters[1].Id == stageGimmickExecution.StageGimmickId)
            {
                yield return BattleManager.StartCoroutine(Gimmick02.ReceiveExecuteTurnChangeRoutine(stageGimmickExecution));
            }
        }

        /// <summary>
        /// Completion carries no gimmick Id, so it is passed to both children whatever their
        /// category.
        /// </summary>
        public override void ReceiveCompleteStageGimmick()
        {
            Gimmick01.ReceiveCompleteStageGimmick();
            Gimmick02.ReceiveCompleteStageGimmick();
        }

        /// <summary>
        /// Each child is checked on its own, so when both are count-down gimmicks both are
        /// notified, Gimmick01 first, and when neither is, the call does nothing.
        /// </summary>
        public override void SuccessCountDown(AbstractCharacterController countDown)
        {
            if (StatgeGimmickMasters[0].GimmickCategory == BattleConstBase.StageGimmickCategory.カウントダウン)
            {
                Gimmick01.SuccessCountDown(countDown);
            }

            if (StatgeGimmickMasters[1].GimmickCategory == BattleConstBase.StageGimmickCategory.カウントダウン)
            {
                Gimmick02.SuccessCountDown(countDown);
            }
        }

        /// <summary>
        /// Same category filter as SuccessCountDown; isForced is passed through unchanged to each
        /// count-down child.
        /// </summary>
        public override void StopCountDown(AbstractCharacterController countDown, bool isForced)
        {
            if (StatgeGimmickMasters[0].GimmickCategory == BattleConstBase.StageGimmickCategory.カウントダウン)
            {
                Gimmick01.StopCountDown(countDown, isForced);
            }

            if (StatgeGimmickMasters[1].GimmickCategory == BattleConstBase.StageGimmickCategory.カウントダウン)
            {
                Gimmick02.StopCountDown(countDown, isForced);
            }
        }

        /// <summary>
        /// Same category filter; only count-down children send the deck position on.
        /// </summary>
        public override void SendSuccessCountDown(DeckPosition deckPosition)
        {
            if (StatgeGimmickMasters[0].GimmickCategory == BattleConstBase.StageGimmickCategory.カウントダウン)
            {
                Gimmick01.SendSuccessCountDown(deckPosition);
            }

            if (StatgeGimmickMasters[1].GimmickCategory == BattleConstBase.StageGimmickCategory.カウントダウン)
            {
                Gimmick02.SendSuccessCountDown(deckPosition);
            }
        }

        /// <summary>
        /// Same category filter on the receiving side.
        /// </summary>
        public override void ReceiveCountDownSuccess(DeckPosition deckPosition)
        {
            if (StatgeGimmickMasters[0].GimmickCategory == BattleConstBase.StageGimmickCategory.カウントダウン)
            {
                Gimmick01.ReceiveCountDownSuccess(deckPosition);
            }

            if (StatgeGimmickMasters[1].GimmickCategory == BattleConstBase.StageGimmickCategory.カウントダウン)
            {
                Gimmick02.ReceiveCountDownSuccess(deckPosition);
            }
        }

        /// <summary>
        /// Same category filter; only count-down children send the stop on.
        /// </summary>
        public override void SendStopCountDown(DeckPosition deckPosition)
        {
            if (StatgeGimmickMasters[0].GimmickCategory == BattleConstBase.StageGimmickCategory.カウントダウン)
            {
                Gimmick01.SendStopCountDown(deckPosition);
            }

            if (StatgeGimmickMasters[1].GimmickCategory == BattleConstBase.StageGimmickCategory.カウントダウン)
            {
                Gimmick02.SendStopCountDown(deckPosition);
            }
        }

        /// <summary>
        /// Same category filter on the receiving side of a stop.
        /// </summary>
        public override void ReceiveCountDownStop(DeckPosition deckPosition)
        {
            if (StatgeGimmickMasters[0].GimmickCategory == BattleConstBase.StageGimmickCategory.カウントダウン)
            {
                Gimmick01.ReceiveCountDownStop(deckPosition);
            }

            if (StatgeGimmickMasters[1].GimmickCategory == BattleConstBase.StageGimmickCategory.カウントダウン)
            {
                Gimmick02.ReceiveCountDownStop(deckPosition);
            }
        }

        /// <summary>
        /// Unlike ReceiveExecuteTurnChangeRoutine, these are two separate checks, so if both
        /// masters carry the matching Id both children run in turn, Gimmick01 first, and the second
        /// starts only after the first coroutine ends.
        /// </summary>
        public override IEnumerator ReceiveExecuteTarget(StageGimmickExecution stageGimmickExecution)
        {
            if (StatgeGimmickMasters[0].Id == stageGimmickExecution.StageGimmickId)
            {
                yield return BattleManager.StartCoroutine(Gimmick01.ReceiveExecuteTarget(stageGimmickExecution));
            }

            if (StatgeGimmickMasters[1].Id == stageGimmickExecution.StageGimmickId)
            {
                yield return BattleManager.StartCoroutine(Gimmick02.ReceiveExecuteTarget(stageGimmickExecution));
            }
        }
    }
}
