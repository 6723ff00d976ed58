/*
 * Turns local multi-quest battle actions into Photon room events, and routes incoming room events
 * to a handler. Each Send method builds a small payload (a model object, a string, an int array,
 * or nothing) and raises it with receivers set to All, so the sender also gets its own event back
 * through the same path as the other players. Start must run before the host-only sends, because
 * they read the room component it caches. Start also caches the user id that SendReadySelfBattle
 * sends and subscribes the handler to PhotonNetwork.OnEventCall, and OnDestroy removes that
 * subscription. The stamp message passes false where every other send passes true.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Utility;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle;
using Burst.Shared.Dto.Battle.Const;
using static Burst.Shared.Dto.Battle.Const.BattleConstBase;
using Burst.Shared.Dto.Battle.Core;
using Burst.Shared.Dto.MultiQuest;
using ExitGames.Client.Photon;
using UnityEngine;
using static Assets.Scripts.Core.BattleConst;

namespace Assets.Scripts.Components.MultiQuestSceneName.PhotonVersion
{
    /// <summary>
    /// Unity adds a MultiQuestPhotonRoom when this component is added, so the GetComponent call in
    /// Start finds one on the same object.
    /// </summary>
    [RequireComponent(typeof(MultiQuestPhotonRoom))]
    public class MultiQuestPhotonEvents : MonoBehaviour
    {
        /// <summary>
        /// Set in Start and read only by SendLoadBattleScene and SendChaseChanceSucceed to check
        /// host status; it is null before Start, so calling either of those earlier throws a
        /// NullReferenceException.
        /// </summary>
        MultiQuestPhotonRoom _room;

        /// <summary>
        /// Read once in Start from the global user info; SendReadySelfBattle sends it as a decimal
        /// string.
        /// </summary>
        private int Uid { get; set; }

        /// <summary>
        /// One instance serves both the subscription and the unsubscription, so the delegate
        /// removed in OnDestroy matches the one added in Start.
        /// </summary>
        private readonly MultiQuestPhotonEventHandler _handler = new MultiQuestPhotonEventHandler();

        /// <summary>
        /// Unity calls this once, before the first frame update of this component.
        /// </summary>
        void Start()
        {
            _room = GetComponent<MultiQuestPhotonRoom>();
            Uid = GlobalObject.Instance.UserInfo.Uid;
            // Events of the room, this client's own included, reach the handler from here on.
            PhotonNetwork.OnEventCall += _handler.On;
        }

        void OnDestroy()
        {
            // OnEventCall is static, so without this removal the handler would keep receiving room
            // events after this object is destroyed.
            PhotonNetwork.OnEventCall -= _handler.On;
        }

        public void SendStampMessage(int userId, string playerName, StampCategoryType category, int stampId)
        {
            // Only ids from 1 through StampCount are sent; 0, a negative id, or any id above
            // StampCount returns silently with nothing raised.
            if (stampId <= 0 || stampId > StampCount)
                return;

            var model = new StampMessage
            {
                UserId = userId,
                Name = playerName,
                Category = (int) category,
                Id = stampId
            };
            // ReceiverGroup.All includes the local client, so the sender's own stamp arrives back
            // through the handler like everyone else's.
            var options = new RaiseEventOptions { Receivers = ReceiverGroup.All };
            PhotonUtil.RaiseEvent(PhotonCustomEventCodes.StampMessage, model, false, options);
        }

        public void SendLoadBattleScene(CreateBattleParameter parameter)
        {
            // Non-host clients return silently, so only the host starts the battle-scene load for
            // the whole room.
            if (!_room.IsHost) return;

            var options = new RaiseEventOptions { Receivers = ReceiverGroup.All };
            // The creation parameter is wrapped in LoadBattleSceneParameter before it is sent.
            PhotonUtil.RaiseEvent(PhotonCustomEventCodes.ReadyMultiQuestBattle, new LoadBattleSceneParameter(parameter), true, options);
        }

        public void SendMultiQuestDrawResult(QuestDropResultDto parameter)
        {
            var options = new RaiseEventOptions { Receivers = ReceiverGroup.All };
            PhotonUtil.RaiseEvent(PhotonCustomEventCodes.MultiQuestDrawResult, parameter, true, options);
        }

        public void SendReadySelfBattle()
        {
            var options = new RaiseEventOptions { Receivers = ReceiverGroup.All };
            // The cached Uid goes out as a string, so receivers can tell which user is ready.
            PhotonUtil.RaiseEvent(PhotonCustomEventCodes.ReadySelfBattle, Uid.ToString(), true, options);
        }

        public void SendReadyAllNextBattle(int currentBattleCount, int playUid, int orderNumber)
        {
            // Carries the current battle count together with the uid and order number of the
            // player who acts next.
            var model = new NextBattleExecution
            {
                CurrentBattleCount = currentBattleCount,
                PlayerUserId = playUid,
                OrderNumber = orderNumber
            };
            var options = new RaiseEventOptions { Receivers = ReceiverGroup.All };
            PhotonUtil.RaiseEvent(PhotonCustomEventCodes.ReadyAllNextBattle, model, true, options);
        }

        public void SendExecuteAutoAttack()
        {
            var options = new RaiseEventOptions { Receivers = ReceiverGroup.All };
            // No content argument is passed; the event code alone is the message.
            PhotonUtil.RaiseEvent(PhotonCustomEventCodes.ExecuteAutoAttack, true, options);
        }

        public void SendExecuteGuard(DeckPosition deckPosition)
        {
            var options = new RaiseEventOptions { Receivers = ReceiverGroup.All };
            // The enum is cast to int and then turned into a string, so a position whose value is
            // 2 is sent as "2".
            PhotonUtil.RaiseEvent(PhotonCustomEventCodes.ExecuteGuardMultiQuest, ((int)deckPosition).ToString(), true, options);
        }

        public void SendExecuteAttack(DeckPosition deckPosition, DeckPosition targetDeckPosition)
        {
            // BattleCount is read from BattleManager when the message is sent, tagging the attack
            // with the battle it was made in.
            var model = new AttackExecution
            {
                DeckPosition = deckPosition,
                TargetDeckPosition = targetDeckPosition,
                BattleCount = BattleManager.Instance.Battle.CurrentBattleCount
            };
            var options = new RaiseEventOptions { Receivers = ReceiverGroup.All };
            PhotonUtil.RaiseEvent(PhotonCustomEventCodes.ExecuteAttack, model, true, options);
        }

        public void SendCalculateAttack(AttackResultDto[] results)
        {
            // Each result becomes one AttackCalculation in the same order; an empty array sends an
            // empty array, and a null array makes Select throw ArgumentNullException.
            var resultDtos = results.Select(x => new AttackCalculation(x)).ToArray();
            var options = new RaiseEventOptions { Receivers = ReceiverGroup.All };
            PhotonUtil.RaiseEvent(PhotonCustomEventCodes.CalculateAttack, resultDtos, true, options);
        }

        public void SendExecuteBurstAttack(DeckPosition deckPosition, DeckPosition[] targetDeckPositions)
        {
            var model = new BurstAttackExecution
            {
                DeckPosition = deckPosition,
                TargetDeckPositions = targetDeckPositions
            };
            var options = new RaiseEventOptions { Receivers = ReceiverGroup.All };
            PhotonUtil.RaiseEvent(PhotonCustomEventCodes.ExecuteBurstAttack, model, true, options);
        }

        public void SendCalculateBurstAttack(AttackResultDto[] results)
        {
            // Same conversion as SendCalculateAttack, but raised under the burst-attack event
            // code.
            var resultDtos = results.Select(x => new AttackCalculation(x)).ToArray();
            var options = new RaiseEventOptions { Receivers = ReceiverGroup.All };
            PhotonUtil.RaiseEvent(PhotonCustomEventCodes.CalculateBurstAttack, resultDtos, true, options);
        }

        public void SendReadyBurstChain()
        {
            var options = new RaiseEventOptions { Receivers = ReceiverGroup.All };
            PhotonUtil.RaiseEvent(PhotonCustomEventCodes.ReadyBurstChain, true, options);
        }

        public void SendExecuteBurstChain(DeckPosition[] deckPositions)
        {
            var options = new RaiseEventOptions { Receivers = ReceiverGroup.All };
            // Each deck position is sent as its integer value, in the order given.
            PhotonUtil.RaiseEvent(PhotonCustomEventCodes.ExecuteBurstChain, deckPositions.Cast<int>().ToArray(), true, options);
        }

        public void SendIncrementBurstChainRollCount(int rollCount)
        {
            var options = new RaiseEventOptions { Receivers = ReceiverGroup.All };
            // The roll count travels as a decimal string, for example 4 is sent as "4".
            PhotonUtil.RaiseEvent(PhotonCustomEventCodes.IncrementBurstChainRollCount, rollCount.ToString(), true, options);
        }

        public void SendCalculateBurstChain(int rollCount, DeckPosition[] targetDeckPositions)
        {
            // Power is the sum of every living player's current base attack power, read on the
            // sending client. For example, values 120, 80 and 100 give 300. Receivers get only the
            // computed results and never the power itself, so every player sees the same numbers.
            var power = BattleManager.Instance.Players.Where(x => x.Character.IsAlive.Value).Sum(x => x.Character.BaseAttackPower.Get());
            // The results are computed here with PlayerType.Enemy as the target side, using the
            // roll count, the summed power and the given targets.
            var resultDtos = BurstChainArithmetic.GetAttackResultModel(rollCount, power, PlayerType.Enemy, targetDeckPositions);

            // The roll count is sent alongside the results it produced.
            var model = new BurstChainCalculation
            {
                RollCount = rollCount,
                ResultDtos = resultDtos.Select(x => new AttackCalculation(x)).ToArray()
            };
            var options = new RaiseEventOptions { Receivers = ReceiverGroup.All };
            PhotonUtil.RaiseEvent(PhotonCustomEventCodes.CalculateBurstChain, model, true, options);
        }

        public void SendExecuteSkill(DeckPosition deckPosition, DeckPosition[] targetDeckPositions, PlayerType playerType, bool canExecute)
        {
            // CanExecute is carried with the targets, so receivers learn whether the skill goes
            // ahead as well as what it targets.
            var model = new SkillExecution
            {
                DeckPosition = deckPosition,
                TargetDeckPositions = targetDeckPositions,
                TargetPlayerType = playerType,
                CanExecute = canExecute
            };
            var options = new RaiseEventOptions { Receivers = ReceiverGroup.All };
            PhotonUtil.RaiseEvent(PhotonCustomEventCodes.ExecuteSkill, model, true, options);
        }

        public void SendCalculateSkillAttack(DeckPosition deckPosition, AttackResultDto result)
        {
            // Pairs the caster's deck position with one converted attack result.
            var model = new SkillAttackCalculation
            {
                DeckPosition = deckPosition,
                AttackResult = new AttackCalculation(result)
            };
            var options = new RaiseEventOptions { Receivers = ReceiverGroup.All };
            PhotonUtil.RaiseEvent(PhotonCustomEventCodes.CalculateSkillAttack, model, true, options);
        }

        public void SendReadyChangeTurn()
        {
            var options = new RaiseEventOptions { Receivers = ReceiverGroup.All };
            PhotonUtil.RaiseEvent(PhotonCustomEventCodes.ReadyChangeTurn, true, options);
        }

        public void SendChangeTurn(bool isPlayer, int playUid, int orderNumber)
        {
            // Tells receivers whether the turn goes to the player side, along with the uid and
            // order number of the player who acts.
            var model = new TurnChanging
            {
                IsPlayer = isPlayer,
                PlayerUid = playUid,
                OrderNumber = orderNumber
            };
            var options = new RaiseEventOptions { Receivers = ReceiverGroup.All };
            PhotonUtil.RaiseEvent(PhotonCustomEventCodes.ChangeTurn, model, true, options);
        }

        public void SendCompletedChangeTurn()
        {
            var options = new RaiseEventOptions { Receivers = ReceiverGroup.All };
            PhotonUtil.RaiseEvent(PhotonCustomEventCodes.CompletedChangeTurn, true, options);
        }

        public void SendCancelBurstAttack()
        {
            var options = new RaiseEventOptions { Receivers = ReceiverGroup.All };
            PhotonUtil.RaiseEvent(PhotonCustomEventCodes.CancelBurstAttack, true, options);
        }

        /// <summary>
        /// ステージギミックカウントダウン成功
        /// </summary>
        public void SendStageGimmickCountDownSuccess(DeckPosition deckPosition)
        {
            var option = new RaiseEventOptions { Receivers = ReceiverGroup.All };
            // This send and the countdown-stop send call PhotonNetwork.RaiseEvent directly,
            // casting the event code to the byte that the Photon API takes, with the deck position
            // as an integer string.
            PhotonNetwork.RaiseEvent((byte)PhotonCustomEventCodes.StageGimmickCountDownSuccess, ((int)deckPosition).ToString(), true, option);
        }

        /// <summary>
        /// ステージギミックカウントダウンストップ
        /// </summary>
        public void SendStageGimmickCountDownStop(DeckPosition deckPosition)
        {
            var option = new RaiseEventOptions { Receivers = ReceiverGroup.All };
            PhotonNetwork.RaiseEvent((byte)PhotonCustomEventCodes.StageGimmickCountDownStop, ((int)deckPosition).ToString(), true, option);
        }

        /// <summary>
        /// ステージギミックターゲット
        /// </summary>
        public void SendStageGimmickTarget(int stageGimmickId, PlayerType playerType, int[] targetDeckPositions, bool isFlag)
        {
            // The given target positions are stored in MasterDeckPositions.
            var message = new StageGimmickExecution
            {
                StageGimmickId = stageGimmickId,
                PlayerType = playerType,
                MasterDeckPositions = targetDeckPositions,
                IsFlag = isFlag
            };
            var option = new RaiseEventOptions { Receivers = ReceiverGroup.All };
            PhotonUtil.RaiseEvent(PhotonCustomEventCodes.StageGimmickTarget, message, true, option);
        }

        public void SendStageGimmickTurnChangeRoutine(int stageGimmickId, PlayerType playerType, int[] masterDeckPositions, bool isFlag)
        {
            // Same model shape as SendStageGimmickTarget; only the event code differs.
            var message = new StageGimmickExecution
            {
                StageGimmickId = stageGimmickId,
                PlayerType = playerType,
                MasterDeckPositions = masterDeckPositions,
                IsFlag = isFlag
            };
            var option = new RaiseEventOptions { Receivers = ReceiverGroup.All };
            PhotonUtil.RaiseEvent(PhotonCustomEventCodes.StageGimmickTurnChangeRoutine, message, true, option);
        }

        public void SendReadyStageGimmick(int stageGimmickId)
        {
            var option = new RaiseEventOptions { Receivers = ReceiverGroup.All };
            // The gimmick id travels as a decimal string.
            PhotonUtil.RaiseEvent(PhotonCustomEventCodes.ReadyStageGimmick, stageGimmickId.ToString(), true, option);
        }

        /// <summary>
        /// ステージギミック終了
        /// </summary>
        public void SendCompleteStageGimmick()
        {
            var option = new RaiseEventOptions { Receivers = ReceiverGroup.All };
            PhotonUtil.RaiseEvent(PhotonCustomEventCodes.CompleteStageGimmick, true, option);
        }

        /// <summary>
        /// オーラギミック
        /// </summary>
        public void SendExecuteAuraGimmick(AuraGimmickMasterDto goodAura, DeckPosition? goodTarget, AuraGimmickMasterDto badAura, DeckPosition? badTarget)
        {
            // The model stays null unless both targets have values, and then the event is raised
            // with null content. When both are set, goodAura and badAura are dereferenced and must
            // not be null.
            AuraGimmickExecution model = null;
            if (goodTarget != null && badTarget != null)
            {
                model = new AuraGimmickExecution
                {
                    GoodAuraGimmickCategory = goodAura.Category,
                    GoodAuraGimmickId = goodAura.Id,
                    GoodTargetDeckPosition = goodTarget.Value,
                    BadAuraGimmickCategory = badAura.Category,
                    BadAuraGimmickId = badAura.Id,
                    BadTargetDeckPosition = badTarget.Value
                };
            }
            var option = new RaiseEventOptions { Receivers = ReceiverGroup.All };
            PhotonUtil.RaiseEvent(PhotonCustomEventCodes.ExecuteAuraGimmick, model, true, option);
        }

        public void SendReadyAuraGimmick()
        {
            var option = new RaiseEventOptions { Receivers = ReceiverGroup.All };
            PhotonUtil.RaiseEvent(PhotonCustomEventCodes.ReadyAuraGimmick, true, option);
        }

        public void SendCompleteAuraGimmick()
        {
            var option = new RaiseEventOptions { Receivers = ReceiverGroup.All };
            PhotonUtil.RaiseEvent(PhotonCustomEventCodes.CompleteAuraGimmick, true, option);
        }

        public void SendDrawChaseAction(int? deckPosition)
        {
            var option = new RaiseEventOptions { Receivers = ReceiverGroup.All };
            // A null position sends null content; otherwise IsWon is true with that position, so
            // position 3 sends IsWon true and DeckPosition 3.
            DrawChaseAction drawChaseAction = null;
            if (deckPosition != null)
            {
                drawChaseAction = new DrawChaseAction
                {
                    IsWon = true,
                    DeckPosition = (int)deckPosition
                };
            }
            PhotonUtil.RaiseEvent(PhotonCustomEventCodes.DrawChaseAction, drawChaseAction, true, option);
        }

        public void SendReadySelfChaseChance()
        {
            var option = new RaiseEventOptions { Receivers = ReceiverGroup.All };
            PhotonUtil.RaiseEvent(PhotonCustomEventCodes.ReadySelfChaseChance, true, option);
        }

        public void SendReadyChaseChance()
        {
            var option = new RaiseEventOptions { Receivers = ReceiverGroup.All };
            PhotonUtil.RaiseEvent(PhotonCustomEventCodes.ReadyChaseChance, true, option);
        }

        public void SendChaseChanceSucceed()
        {
            // As with the battle-scene load, only the host raises this, so the room gets one
            // success event.
            if (!_room.IsHost) return;

            var option = new RaiseEventOptions { Receivers = ReceiverGroup.All };
            PhotonUtil.RaiseEvent(PhotonCustomEventCodes.ChaseChanceSucceed, true, option);
        }

        public void SendExitChaseAction(Dictionary<DeckPosition, ChaseActionResultType> chaseResults)
        {
            var option = new RaiseEventOptions { Receivers = ReceiverGroup.All };
            // The dictionary of per-position results is passed as the event content unchanged.
            PhotonUtil.RaiseEvent(PhotonCustomEventCodes.ExitChaseAction, chaseResults, true, option);
        }

        public void SendExecuteChaseAttack(AttackResultDto[] results)
        {
            // A null array is sent as null content instead of throwing, unlike
            // SendCalculateAttack; otherwise each result is converted in order.
            var resultDto = results == null ? null : results.Select(x => new AttackCalculation(x)).ToArray();
            var option = new RaiseEventOptions { Receivers = ReceiverGroup.All };
            PhotonUtil.RaiseEvent(PhotonCustomEventCodes.ExecuteChaseAttack, resultDto, true, option);
        }

        public void SendContinue()
        {
            var option = new RaiseEventOptions { Receivers = ReceiverGroup.All };
            PhotonUtil.RaiseEvent(PhotonCustomEventCodes.Continue, true, option);
        }

        public void SendReadyHeartAbsorbed()
        {
            var option = new RaiseEventOptions { Receivers = ReceiverGroup.All };
            PhotonUtil.RaiseEvent(PhotonCustomEventCodes.ReadyHeartAbsorbed, true, option);
        }

        public void SendHeartAbsorbed(DeckPosition[] deckPositions)
        {
            var option = new RaiseEventOptions { Receivers = ReceiverGroup.All };
            // Each absorbing deck position is sent as its integer value, in the order given.
            PhotonUtil.RaiseEvent(PhotonCustomEventCodes.HeartAbsorbed, deckPositions.Cast<int>().ToArray(), true, option);
        }
    }
}
