/*
 * Runs a count-down stage gimmick in a multiplayer room, splitting each step between host and
 * guest. In a turn change the host runs the change and relays it, the guest replays the relayed
 * side, each side then reports ready, and the sending coroutine polls a completion flag that
 * ReceiveCompleteStageGimmick sets. The host sends the success or stop of an enemy count-down only
 * as an event, and the receive methods apply it through the base class.
 */
using System;
using System.Collections;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Components.MultiQuestSceneName.PhotonVersion;
using Assets.Scripts.Core.Battle.BattleCore.StageGimmicks.CountDown;
using Assets.Scripts.Core.Battle.BattleCore.Yielder;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;
using static Burst.Shared.Common.AppCode;
using UniRx;

namespace Assets.Scripts.Core.Battle.BattleCore.Multi.StageGimmicks.CountDown
{
    /// <summary>
    /// Multiplayer count-down gimmick. A success or stop is decided by the host and applied on every client on receipt. The host executes the turn change first and relays it; the guest
    /// replays the same turn side on receipt, as the other multiplayer gimmicks do.
    /// </summary>
    public class MultiGimmickCountDown : GimmickCountDown
    {
        public MultiGimmickCountDown(StageGimmickMasterDto stageGimmickMaster) : base(stageGimmickMaster)
        {
        }

        public override IEnumerator SendExecuteTurnChangeRoutine(IObserver<Unit> observer, CancellationToken cancel, BattleConstBase.PlayerType playerType)
        {
            var stageGimmick = BattleManager.Battle.StageGimmick;

            // Only the host runs the change here; the guest runs it in
            // ReceiveExecuteTurnChangeRoutine once the relay arrives.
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

                // A cancel during the change stops before the relay is sent, and the observer then
                // gets neither OnNext nor OnCompleted.
                if (cancel.IsCancellationRequested)
                {
                    yield break;
                }
                stageGimmick.SendExecuteTurnChangeRoutine(StageGimmickMaster.Id, playerType);
            }

            // Host and guest both wait here, checking every 0.1 seconds, until
            // ReceiveCompleteStageGimmick sets the flag.
            while (!IsCompletedStageGimmick)
            {
                if (cancel.IsCancellationRequested)
                {
                    yield break;
                }
                yield return BattleYielders.WaitForSeconds(0.1f);
            }

            // Clearing the flag before signalling makes the next turn change wait for its own
            // completion instead of passing at once.
            IsCompletedStageGimmick = false;
            observer.OnNext(Unit.Default);
            observer.OnCompleted();
        }

        public override IEnumerator ReceiveExecuteTurnChangeRoutine(StageGimmickExecution stageGimmickExecution)
        {
            var stageGimmick = BattleManager.Battle.StageGimmick;

            // The host already ran this side in SendExecuteTurnChangeRoutine, so only the guest
            // runs it now.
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

            // Both roles report ready after the change: the host at once, the guest after its
            // replay.
            stageGimmick.SendReadyStageGimmick(StageGimmickMaster.Id);
        }

        public override void ReceiveCompleteStageGimmick()
        {
            IsCompletedStageGimmick = true;
        }

        /// <summary>
        /// The host sends the success, and every client applies it when the event arrives.
        /// </summary>
        public override void SuccessCountDown(AbstractCharacterController countDown)
        {
            // Player-side count-downs are neither sent nor applied here. For enemies only the host
            // sends, and nothing is applied locally until the event is received.
            if (countDown.PlayerType == BattleConstBase.PlayerType.Player) return;
            if (!SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Room.IsHost) return;
            SendSuccessCountDown(countDown.Character.DeckPosition);
        }

        public override void StopCountDown(AbstractCharacterController countDown, bool isForced)
        {
            if (countDown.PlayerType == BattleConstBase.PlayerType.Player) return;
            if (!SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Room.IsHost) return;
            // isForced is not sent; ReceiveCountDownStop applies every relayed stop with isForced
            // false.
            SendStopCountDown(countDown.Character.DeckPosition);
        }

        public override void SendSuccessCountDown(DeckPosition deckPosition)
        {
            SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Events.SendStageGimmickCountDownSuccess(deckPosition);
        }

        public override void SendStopCountDown(DeckPosition deckPosition)
        {
            SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Events.SendStageGimmickCountDownStop(deckPosition);
        }

        public override void ReceiveCountDownSuccess(DeckPosition deckPosition)
        {
            // The deck position is matched only among enemies, and a position with no enemy is
            // ignored.
            var countDown = BattleManager.Enemies.FirstOrDefault(x => x.Character.DeckPosition == deckPosition);
            // Calling base instead of this override applies the success without sending it again.
            if (countDown != null) base.SuccessCountDown(countDown);
        }

        public override void ReceiveCountDownStop(DeckPosition deckPosition)
        {
            var countDown = BattleManager.Enemies.FirstOrDefault(x => x.Character.DeckPosition == deckPosition);
            // As with success, base applies the stop without sending another event.
            if (countDown != null) base.StopCountDown(countDown, false);
        }
    }
}
