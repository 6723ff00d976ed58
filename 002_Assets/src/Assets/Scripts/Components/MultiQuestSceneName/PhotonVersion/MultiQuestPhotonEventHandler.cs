/*
 * Routes multiplayer Photon events, each identified by a byte code, to the battle, quest-select
 * and UI singletons that act on them. On() casts the code to MultiQuestPhotonEventCode. For events
 * where the sender matters, it first maps the Photon sender id to a user uid through
 * MultiQuestPhotonManager.TryGetUid and drops the event if that lookup fails. Most handlers unwrap
 * the payload with HandleEvent<T>, return early on a null payload, a failed parse or a missing
 * singleton, and then forward the values to a Receive... method on the matching controller. The
 * class keeps no state, so each event is handled alone against whatever singletons exist at that
 * moment.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using static Assets.Scripts.Core.BattleConst;
using Assets.Scripts.Core.Utility;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Core;
using Burst.Shared.Dto.MultiQuest;
using UnityEngine;
using RoomUserDto = Burst.Shared.Dto.MultiQuest.RoomUserDto;

namespace Assets.Scripts.Components.MultiQuestSceneName.PhotonVersion
{
    /// <summary>
    /// Has no fields. Handlers are a mix of static and instance methods, and all of them work only
    /// through singletons looked up at call time.
    /// </summary>
    class MultiQuestPhotonEventHandler
    {
        /// <summary>
        /// Dispatches one received event by its code. senderId is the Photon-side sender id, and it
        /// is turned into a user uid only for the cases that need one. content is the raw payload.
        /// Each handler decodes it into its own parameter type, so the code and the payload shape
        /// must match.
        /// </summary>
        public void On(byte eventCode, object content, int senderId)
        {
            switch ((MultiQuestPhotonEventCode)eventCode)
            {
                case MultiQuestPhotonEventCode.CalculateAttack:
                    OnCalculateAttack(content);
                    break;
                case MultiQuestPhotonEventCode.CalculateBurstAttack:
                    OnCalculateBurstAttack(content);
                    break;
                case MultiQuestPhotonEventCode.CalculateBurstChain:
                    OnCalculateBurstChain(content);
                    break;
                case MultiQuestPhotonEventCode.CancelBurstAttack:
                    // Declared inside this case but shared by every later case, because all switch
                    // sections form one scope. Each use assigns it through out before reading it.
                    int senderUid;
                    if (!SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.TryGetUid(senderId, out senderUid))
                    {
                        // An unknown sender ends dispatch, so the event is ignored rather than
                        // handled with a wrong uid. Nothing follows the switch, so return here
                        // acts the same as break.
                        return;
                    }

                    OnCancelBurstAttack(senderUid);
                    break;
                case MultiQuestPhotonEventCode.ChangeTurn:
                    OnChangeTurn(content);
                    break;
                case MultiQuestPhotonEventCode.Stamp:
                    OnStamp(content);
                    break;
                case MultiQuestPhotonEventCode.ExecuteAutoAttack:
                    OnExecuteAutoAttack();
                    break;
                case MultiQuestPhotonEventCode.ExecuteAttack:
                    OnExecuteAttack(content);
                    break;
                case MultiQuestPhotonEventCode.ExecuteBurstAttack:
                    OnExecuteBurstAttack(content);
                    break;
                case MultiQuestPhotonEventCode.ExecuteBurstChain:
                    OnExecuteBurstChain(content);
                    break;
                case MultiQuestPhotonEventCode.ExecuteSkill:
                    OnExecuteSkill(content);
                    break;
                case MultiQuestPhotonEventCode.IncrementBurstChainRollCount:
                    if (!SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.TryGetUid(senderId, out senderUid))
                    {
                        return;
                    }

                    OnIncrementBurstChainRollCount(content, senderUid);
                    break;
                case MultiQuestPhotonEventCode.LoadBattleScene:
                    OnLoadBattleScene(content);
                    break;
                case MultiQuestPhotonEventCode.MultiQuestDrawResult:
                    OnMultiQuestDrawResult(content);
                    break;
                case MultiQuestPhotonEventCode.ReadyAllNextBattle:
                    OnReadyAllNextBattle(content);
                    break;
                case MultiQuestPhotonEventCode.ReadyBurstChain:
                    if (!SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.TryGetUid(senderId, out senderUid))
                    {
                        return;
                    }

                    OnReadyBurstChain(senderUid);
                    break;
                case MultiQuestPhotonEventCode.ReadySelfBattle:
                    OnReadySelfBattle(content);
                    break;
                case MultiQuestPhotonEventCode.ReadySelfNextBattle:
                    if (!SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.TryGetUid(senderId, out senderUid))
                    {
                        return;
                    }

                    OnReadySelfNextBattle(senderUid);
                    break;
                case MultiQuestPhotonEventCode.ReadyChangeTurn:
                    if (!SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.TryGetUid(senderId, out senderUid))
                    {
                        return;
                    }

                    OnReadyChangeTurn(senderUid);
                    break;
                case MultiQuestPhotonEventCode.StageGimmickTurnChangeRoutine:
                    OnStageGimmickTurnChangeRoutine(content);
                    break;
                case MultiQuestPhotonEventCode.ReadyStageGimmick:
                    if (!SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.TryGetUid(senderId, out senderUid))
                    {
                        return;
                    }

                    OnReadyStageGimmick(senderUid, content);
                    break;
                case MultiQuestPhotonEventCode.StageGimmickTarget:
                    OnStageGimmickTarget(content);
                    break;
                case MultiQuestPhotonEventCode.CompleteStageGimmick:
                    OnCompleteStageGimmick();
                    break;
                case MultiQuestPhotonEventCode.ExecuteAuraGimmick:
                    OnExecuteAuraGimmick(content);
                    break;
                case MultiQuestPhotonEventCode.ReadyAuraGimmick:
                    if (!SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.TryGetUid(senderId, out senderUid))
                    {
                        return;
                    }

                    OnReadyAuraGimmick(senderUid);
                    break;
                case MultiQuestPhotonEventCode.CompleteAuraGimmick:
                    OnCompleteAuraGimmick();
                    break;
                case MultiQuestPhotonEventCode.DrawChaseAction:
                    OnDrawChaseAction(content);
                    break;
                case MultiQuestPhotonEventCode.ReadySelfChaseChance:
                    if (!SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.TryGetUid(senderId, out senderUid))
                    {
                        return;
                    }

                    OnReadySelfChaseChance(senderUid);
                    break;
                case MultiQuestPhotonEventCode.ReadyChaseChance:
                    OnReadyChaseChance();
                    break;
                case MultiQuestPhotonEventCode.ChaseChanceSucceed:
                    OnChaseChanceSucceed();
                    break;
                case MultiQuestPhotonEventCode.ExitChaseAction:
                    if (!SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.TryGetUid(senderId, out senderUid))
                    {
                        return;
                    }

                    OnExitChaseAction(senderUid, content);
                    break;
                case MultiQuestPhotonEventCode.ExecuteChaseAttack:
                    OnExecuteChaseAttack(content);
                    break;
                case MultiQuestPhotonEventCode.Continue:
                    OnContinue();
                    break;
                case MultiQuestPhotonEventCode.StageGimmickCountDownSuccess:
                    OnStageGimmickCountDownSuccess(content);
                    break;
                case MultiQuestPhotonEventCode.StageGimmickCountDownStop:
                    OnStageGimmickCountDownStop(content);
                    break;
                case MultiQuestPhotonEventCode.ReadyHeartAbsorbed:
                    if (!SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.TryGetUid(senderId, out senderUid))
                    {
                        return;
                    }

                    OnReadyHeartAbsorbed(senderUid);
                    break;
                case MultiQuestPhotonEventCode.HeartAbsorbed:
                    OnHeartAbsorbed(content);
                    break;
                case MultiQuestPhotonEventCode.ExecuteGuard:
                    OnExecuteGuard(content);
                    break;
                case MultiQuestPhotonEventCode.CompletedChangeTurn:
                    if (!SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.TryGetUid(senderId, out senderUid))
                    {
                        return;
                    }

                    OnCompletedChangeTurn(senderUid);
                    break;
                case MultiQuestPhotonEventCode.CalculateSkillAttack:
                    OnCalculateSkillAttack(content);
                    break;
                default:
                    // A byte with no matching enum member is formatted as its number in this
                    // message. Any unhandled code throws to the caller instead of being ignored.
                    throw new InvalidOperationException($"eventCode: {(MultiQuestPhotonEventCode)eventCode}");
            }
        }

        /// <summary>
        /// Starts the battle scene on a client from the parameters it received. A null payload or a
        /// payload that decodes to null is ignored.
        /// </summary>
        private void OnLoadBattleScene(object content)
        {
            if (content == null)
            {
                return;
            }
            LoadBattleSceneParameter individualParameter = content.HandleEvent<LoadBattleSceneParameter>();

            if (individualParameter == null)
            {
                return;
            }

            // The bool test on the Unity singleton is false when it is destroyed as well as when
            // it is null. The host skips this branch, so only non-host clients act on the
            // broadcast.
            if (SingletonMonoBehaviour<QuestSelectManager>.Instance && !SingletonMonoBehaviour<QuestSelectManager>.Instance.MultiQuestPhotonManager.Room.IsHost)
            {
                // Marks the room as having received the parameters before the scene load begins,
                // then hands over the converted shared-form parameter.
                SingletonMonoBehaviour<QuestSelectManager>.Instance.MultiQuestPhotonManager.Room.OnReceivedBattleParamter();
                SingletonMonoBehaviour<QuestSelectManager>.Instance.OnLoadBattleScene(individualParameter.ConvertToShared());
            }
        }

        /// <summary>
        /// Handles the drop result. It sets this client's can-load flag in the room, then waits for
        /// every player before showing the result screen.
        /// </summary>
        private static void OnMultiQuestDrawResult(object content)
        {
            if (content == null)
            {
                return;
            }

            var resultParameter = content.HandleEvent<QuestDropResultDto>();
            if (resultParameter == null)
            {
                return;
            }

            BattleManager battleManager = SingletonMonoBehaviour<BattleManager>.Instance;
            if (!battleManager)
            {
                return;
            }

            SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Room.SetCanLoadBattleResult();

            // The coroutine runs on the BattleManager object, so Unity stops it if that object is
            // destroyed or deactivated before every player is ready.
            battleManager.StartCoroutine(LoadBattleResult(resultParameter));
        }

        /// <summary>
        /// Polls the room player list every 1.5 seconds until each RoomUserDto reports
        /// CanLoadBattleResult. There is no timeout, and All() on an empty list is true, so a room
        /// with no players goes straight on. After the wait, it builds the quest result parameter,
        /// attaches the received drop result and starts loading the result.
        /// </summary>
        private static IEnumerator LoadBattleResult(QuestDropResultDto parameter)
        {
            while (true)
            {
                List<RoomUserDto> players = SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Room.GetPlayerList();
                if (players.All(x => x.CanLoadBattleResult))
                {
                    break;
                }

                yield return new WaitForSeconds(1.5f);
            }

            // BattleManager.Instance is read again after the wait instead of being captured. It is
            // the one that owns this coroutine.
            var resultParameter = SingletonMonoBehaviour<BattleManager>.Instance.Quest.CreateQuestResultParameter();
            resultParameter.MultiQuestDrawResult = parameter;
            SingletonMonoBehaviour<BattleManager>.Instance.Quest.OnLoadResult(resultParameter);
        }

        /// <summary>
        /// The ready uid comes from the payload as a numeric string, not from the Photon sender, so
        /// one client can report for another. For example, "1024" parses to 1024, while a
        /// non-numeric string drops the event.
        /// </summary>
        private static void OnReadySelfBattle(object content)
        {
            if(content == null){
                return;
            }

            var readyUidString = content.HandleEvent<string>();

            if(!int.TryParse(readyUidString, out var readyUid)){
                return;
            }

            var battleManager = SingletonMonoBehaviour<BattleManager>.Instance;
            // Comparing a Unity object to null with == is also true for a destroyed instance, so
            // handlers that test this way skip a torn-down battle.
            if(battleManager == null){
                return;
            }

            battleManager.Battle.ReceiveReadySelfNextBattle(readyUid);
        }
        
        /// <summary>
        /// Does the same as OnReadySelfBattle, except the uid is the sender's uid as resolved in
        /// On().
        /// </summary>
        private static void OnReadySelfNextBattle(int senderUid){
            var battleManager = SingletonMonoBehaviour<BattleManager>.Instance;
            if(battleManager == null){
                return;
            }

            battleManager.Battle.ReceiveReadySelfNextBattle(senderUid);
        }

        /// <summary>
        /// Tells the battle that all players are ready for the next battle. It forwards the battle
        /// count, player user id and order number from the payload. Only content is null-checked,
        /// not the decoded parameter.
        /// </summary>
        private static void OnReadyAllNextBattle(object content)
        {
            if(content == null){
                return;
            }
            
            var parameter = content.HandleEvent<NextBattleExecution>();
            var battleManager = SingletonMonoBehaviour<BattleManager>.Instance;
            if(battleManager == null){
                return;
            }

            battleManager.Battle.ReceiveReadyAllNextBattle(parameter.CurrentBattleCount , parameter.PlayerUserId , parameter.OrderNumber);
        }

        /// <summary>
        /// Has no payload. It only asks the turn controller to run the received auto-attack.
        /// </summary>
        public void OnExecuteAutoAttack()
        {
            var battleManager = SingletonMonoBehaviour<BattleManager>.Instance;
            if(battleManager == null){
                return;
            }
            
            battleManager.Turn.ReceiveExecuteAuto();
        }

        /// <summary>
        /// Applies a guard command to a command controller found by deck position. The position
        /// arrives as a numeric string and is matched against each controller's DeckPosition cast
        /// to int. The first match wins, and an unmatched position drops the event.
        /// </summary>
        private static void OnExecuteGuard(object content)
        {
            if (content == null)
            {
                return;
            }

            var deckPositionString = content.HandleEvent<string>();

            if (!int.TryParse(deckPositionString, out int deckPosition))
            {
                return;
            }

            UIRootManager uiRootManager = SingletonMonoBehaviour<UIRootManager>.Instance;
            if (uiRootManager == null)
            {
                return;
            }

            var commandController = uiRootManager.CommandControllers.FirstOrDefault(x => (int)x.DeckPosition == deckPosition);
            if (commandController == null)
            {
                return;
            }

            commandController.UiCommandMotion.ReceiveExecuteGuard();
        }
        
        /// <summary>
        /// Runs a single-target normal attack received from another client. The attacker and target
        /// are looked up by deck position, and the one target is wrapped in an array for
        /// ReceiveExecute.
        /// </summary>
        private static void OnExecuteAttack(object content){
            if(content == null){
                return;
            }
            
            var parameter = content.HandleEvent<AttackExecution>();
            var battleManager = SingletonMonoBehaviour<BattleManager>.Instance;
            if(battleManager == null){
                return;
            }

            // Drops events from another battle. For example, an attack sent for battle 2 that
            // arrives after the battle count has moved to 3 is ignored. The instance read again
            // here is the same object as battleManager.
            if (parameter.BattleCount != SingletonMonoBehaviour<BattleManager>.Instance.Battle.CurrentBattleCount)
            {
                return;
            }
            
            var attackController = battleManager.GetAttackCharacterController(parameter.DeckPosition);
            var targetController = battleManager.GetTargetCharacterController(parameter.TargetDeckPosition);

            // Only a missing target is checked here. The attacker lookup is used as returned.
            if (targetController == null)
            {
                return;
            }
            
            attackController.Attack.ReceiveExecute(new [] {targetController});
        }

        /// <summary>
        /// Applies precomputed attack results. Each AttackCalculation is converted to shared form,
        /// and the attacker is chosen from the first result's DeckPosition. The payload must
        /// therefore hold at least one element, or First() throws.
        /// </summary>
        private static void OnCalculateAttack(object content){
            if(content == null){
                return;
            }
            
            var parameter = content.HandleEvent<AttackCalculation[]>();
            if(parameter == null){
                return;
            }

            // Conversion happens before the singleton check, so a payload is fully decoded even
            // when no battle exists to take it.
            var result = parameter.Select(x => x.ConvertToShared()).ToArray();
            
            var battleManager = SingletonMonoBehaviour<BattleManager>.Instance;
            if (battleManager == null)
            {
                return;
            }
            
            var attackController = battleManager.GetAttackCharacterController(result.First().DeckPosition);
            attackController.Attack.ReceiveCalculate(result);
        }

        /// <summary>
        /// Runs a burst attack against every target whose DeckPosition is in the payload's list. If
        /// the attacker has no BurstAttack component, the event does nothing.
        /// </summary>
        private static void OnExecuteBurstAttack(object content)
        {
            if (content == null)
            {
                return;
            }

            var parameter = content.HandleEvent<BurstAttackExecution>();
            var battleManager = SingletonMonoBehaviour<BattleManager>.Instance;
            if (battleManager == null)
            {
                return;
            }

            var attackController = battleManager.GetAttackCharacterController(parameter.DeckPosition);
            var targetControllers =
                battleManager.GetTargetCharacterController(x =>
                    parameter.TargetDeckPositions.Contains(x.Character.DeckPosition))
                    .ToArray();

            if (attackController.BurstAttack != null)
            {
                attackController.BurstAttack.ReceiveExecute(targetControllers);
            }
        }

        /// <summary>
        /// Follows OnCalculateBurstAttack's pattern of OnCalculateAttack, but sends the results to
        /// the burst attack. A null BurstAttack skips delivery, and the first result's DeckPosition
        /// picks the attacker, so an empty array throws.
        /// </summary>
        private static void OnCalculateBurstAttack(object content)
        {
            if (content == null)
            {
                return;
            }

            var parameter = content.HandleEvent<AttackCalculation[]>();
            if (parameter == null)
            {
                return;
            }

            var result = parameter.Select(x => x.ConvertToShared()).ToArray();

            var battleManager = SingletonMonoBehaviour<BattleManager>.Instance;
            if (battleManager == null)
            {
                return;
            }

            var attackController = battleManager.GetAttackCharacterController(result.First().DeckPosition);
            if (attackController.BurstAttack != null)
            {
                attackController.BurstAttack.ReceiveCalculate(result);
            }
        }

        /// <summary>
        /// Records that the sending user is ready for the burst chain. The uid is resolved from the
        /// Photon sender in On().
        /// </summary>
        private static void OnReadyBurstChain(int senderUid)
        {
            var battleManager = SingletonMonoBehaviour<BattleManager>.Instance;
            if (battleManager == null)
            {
                return;
            }

            battleManager.BurstChain.ReceiveReadyExecute(senderUid);
        }

        /// <summary>
        /// Starts a burst chain with the attackers at the listed positions. The payload is an int
        /// array, and each value is unboxed to DeckPosition.
        /// </summary>
        private static void OnExecuteBurstChain(object content)
        {
            if (content == null)
            {
                return;
            }

            // Cast is lazy, so this sequence is re-enumerated for each candidate controller inside
            // the Contains predicate below, rather than being built once.
            var deckPositions = content.HandleEvent<int[]>().Cast<DeckPosition>();
            var battleManager = SingletonMonoBehaviour<BattleManager>.Instance;
            if (battleManager == null)
            {
                return;
            }

            var attackers = battleManager
                .GetAttackCharacterController(x => deckPositions.Contains(x.Character.DeckPosition))
                .ToArray();
            
            battleManager.BurstChain.ReceiveExecute(attackers);
        }

        /// <summary>
        /// Adds to the sender's burst-chain roll count. The count arrives as a numeric string, and
        /// a value that does not parse drops the event without changing anything.
        /// </summary>
        private static void OnIncrementBurstChainRollCount(object content, int senderUid)
        {
            if (content == null)
            {
                return;
            }

            var rollCountString = content.HandleEvent<string>();
            if (!int.TryParse(rollCountString, out var rollCount))
            {
                return;
            }

            var battleManager = SingletonMonoBehaviour<BattleManager>.Instance;
            if (battleManager == null)
            {
                return;
            }

            battleManager.BurstChain.ReceiveIncrementRollCount(senderUid, rollCount);
        }

        /// <summary>
        /// Delivers burst-chain results. The roll count and the converted per-attack results are
        /// passed together so the receiver gets both in one call.
        /// </summary>
        private static void OnCalculateBurstChain(object content)
        {
            if (content == null)
            {
                return;
            }

            var parameter = content.HandleEvent<BurstChainCalculation>();
            if (parameter == null)
            {
                return;
            }

            var battleManager = SingletonMonoBehaviour<BattleManager>.Instance;
            if (battleManager == null)
            {
                return;
            }

            battleManager.BurstChain.ReceiveCalculate(parameter.RollCount,
                parameter.ResultDtos.Select(x => x.ConvertToShared()).ToArray());
        }

        /// <summary>
        /// Runs a skill received from another client. The attacker comes from DeckPosition. The
        /// targets are chosen from one side by TargetPlayerType, and CanExecute is passed through
        /// unchanged.
        /// </summary>
        private static void OnExecuteSkill(object content)
        {
            if (content == null)
            {
                return;
            }

            var parameter = content.HandleEvent<SkillExecution>();

            if (parameter == null)
            {
                return;
            }

            var battleManager = SingletonMonoBehaviour<BattleManager>.Instance;
            if (battleManager == null)
            {
                return;
            }

            var attackController = battleManager.GetAttackCharacterController(parameter.DeckPosition);
            // Only PlayerType.Player selects the player side. Every other PlayerType value selects
            // enemies. Within the chosen side, targets are filtered by the listed deck positions.
            var targetControllers = parameter.TargetPlayerType != BattleConst.PlayerType.Player
                ? battleManager.Enemies.Where(x => parameter.TargetDeckPositions.Contains(x.Character.DeckPosition))
                    .ToArray()
                : battleManager.Players.Where(x => parameter.TargetDeckPositions.Contains(x.Character.DeckPosition))
                    .ToArray();

            attackController.Skill.ReceiveExecute(targetControllers, parameter.CanExecute);
        }

        /// <summary>
        /// Delivers one precomputed skill attack result, converted to shared form, to the skill of
        /// the character at the given deck position.
        /// </summary>
        private static void OnCalculateSkillAttack(object content)
        {
            if (content == null)
            {
                return;
            }

            var parameter = content.HandleEvent<SkillAttackCalculation>();
            if (parameter == null)
            {
                return;
            }

            var battleManager = SingletonMonoBehaviour<BattleManager>.Instance;
            if (battleManager == null)
            {
                return;
            }

            var controller = battleManager.GetAttackCharacterController(parameter.DeckPosition);

            controller.Skill.ReceiveCalculate(parameter.AttackResult.ConvertToShared());
        }

        /// <summary>
        /// Records that the sending user is ready for the turn change.
        /// </summary>
        private static void OnReadyChangeTurn(int senderUid)
        {
            var battleManager = SingletonMonoBehaviour<BattleManager>.Instance;
            if (battleManager == null)
            {
                return;
            }

            battleManager.Turn.ReceiveReadyChangeTurn(senderUid);
        }

        /// <summary>
        /// Applies a turn change: whether it is the player side, which player uid acts and the
        /// order number. Only content is null-checked, not the decoded parameter.
        /// </summary>
        private static void OnChangeTurn(object content)
        {
            if (content == null)
            {
                return;
            }
            
            var parameter = content.HandleEvent<TurnChanging>();
            var battleManager = SingletonMonoBehaviour<BattleManager>.Instance;
            if(battleManager == null){
                return;
            }
            
            battleManager.Turn.ReceiveChangeTurn(parameter.IsPlayer, parameter.PlayerUid,parameter.OrderNumber);
        }

        /// <summary>
        /// Records that the sending user has finished the turn change.
        /// </summary>
        private static void OnCompletedChangeTurn(int senderUid)
        {
            var battleManager = SingletonMonoBehaviour<BattleManager>.Instance;
            if (battleManager == null)
            {
                return;
            }

            battleManager.Turn.ReceiveCompletedChangeTurn(senderUid);
        }

        /// <summary>
        /// Forwards a burst-attack cancel from the sending user to the burst attack state.
        /// </summary>
        private static void OnCancelBurstAttack(int senderUid)
        {
            var battleManager = SingletonMonoBehaviour<BattleManager>.Instance;
            if (battleManager == null)
            {
                return;
            }

            battleManager.BurstAttackState.ReceiveCancelBurstAttack(senderUid);
        }

        /// <summary>
        /// Reports a stage-gimmick countdown success for one deck position. Unlike most handlers,
        /// the payload is read straight as a string with as rather than through HandleEvent. A
        /// non-string payload becomes null, fails TryParse and drops the event. The parsed int is
        /// cast to DeckPosition with no range check.
        /// </summary>
        private static void OnStageGimmickCountDownSuccess(object content)
        {
            if (content == null)
            {
                return;
            }

            if (!int.TryParse(content as string, out var deckPosition))
            {
                return;
            }

            var battleManager = SingletonMonoBehaviour<BattleManager>.Instance;
            if (battleManager == null)
            {
                return;
            }

            battleManager.Battle.StageGimmick.ReceiveCountDownSuccess((DeckPosition) deckPosition);
        }

        /// <summary>
        /// Does the same as OnStageGimmickCountDownSuccess, with the same string parsing and cast,
        /// but reports a countdown stop.
        /// </summary>
        private static void OnStageGimmickCountDownStop(object content)
        {
            if (content == null)
            {
                return;
            }

            if (!int.TryParse(content as string, out var deckPosition))
            {
                return;
            }

            var battleManager = SingletonMonoBehaviour<BattleManager>.Instance;
            if (battleManager == null)
            {
                return;
            }

            battleManager.Battle.StageGimmick.ReceiveCountDownStop((DeckPosition) deckPosition);
        }

        /// <summary>
        /// Passes the decoded stage-gimmick target execution unchanged to the stage gimmick.
        /// </summary>
        private static void OnStageGimmickTarget(object content)
        {
            if (content == null)
            {
                return;
            }

            var parameter = content.HandleEvent<StageGimmickExecution>();
            var battleManager = SingletonMonoBehaviour<BattleManager>.Instance;
            if (battleManager == null)
            {
                return;
            }
            
            battleManager.Battle.StageGimmick.ReceiveExecuteTarget(parameter);
        }
        
        /// <summary>
        /// The turn-change routine for the stage gimmick is a coroutine, so it is started on
        /// BattleManager and runs over later frames instead of finishing inside this handler.
        /// </summary>
        private static void OnStageGimmickTurnChangeRoutine(object content)
        {
            if (content == null)
            {
                return;
            }

            var parameter = content.HandleEvent<StageGimmickExecution>();
            var battleManager = SingletonMonoBehaviour<BattleManager>.Instance;
            if (battleManager == null)
            {
                return;
            }
            
            battleManager.StartCoroutine(battleManager.Battle.StageGimmick.ReceiveExecuteTurnChangeRoutine(parameter));
        }

        /// <summary>
        /// Records that the sender is ready for a given stage gimmick. The gimmick id arrives as a
        /// numeric string, and a value that does not parse drops the event.
        /// </summary>
        private static void OnReadyStageGimmick(int senderUid, object content)
        {
            if (content == null)
            {
                return;
            }

            var stageGimmickIdString = content.HandleEvent<string>();
            if (!int.TryParse(stageGimmickIdString, out var stageGimmickId))
            {
                return;
            }

            var battleManager = SingletonMonoBehaviour<BattleManager>.Instance;
            if (battleManager == null)
            {
                return;
            }

            battleManager.Battle.StageGimmick.ReceiveReadyStageGimmick(senderUid, stageGimmickId);
        }

        /// <summary>
        /// Has no payload. It marks the current stage gimmick as complete.
        /// </summary>
        private static void OnCompleteStageGimmick()
        {
            var battleManager = SingletonMonoBehaviour<BattleManager>.Instance;
            if (battleManager == null)
            {
                return;
            }

            battleManager.Battle.StageGimmick.ReceiveCompleteStageGimmick();
        }
        
        /// <summary>
        /// Unlike most handlers, this one has no content null check before HandleEvent. The decoded
        /// execution is passed to the aura gimmick as is.
        /// </summary>
        private static void OnExecuteAuraGimmick(object content)
        {
            var parameter = content.HandleEvent<AuraGimmickExecution>();
            var battleManager = SingletonMonoBehaviour<BattleManager>.Instance;
            if (battleManager == null)
            {
                return;
            }
            
            battleManager.AuraGimmick.ReceiveExecuteAuraGimmick(parameter);
        }

        /// <summary>
        /// Records that the sending user is ready for the aura gimmick.
        /// </summary>
        private static void OnReadyAuraGimmick(int senderUid)
        {
            var battleManager = SingletonMonoBehaviour<BattleManager>.Instance;
            if (battleManager == null)
            {
                return;
            }

            battleManager.AuraGimmick.ReceiveReadyAuraGimmick(senderUid);
        }

        /// <summary>
        /// Has no payload. It marks the aura gimmick as complete.
        /// </summary>
        private static void OnCompleteAuraGimmick()
        {
            var battleManager = SingletonMonoBehaviour<BattleManager>.Instance;
            if (battleManager == null)
            {
                return;
            }

            battleManager.AuraGimmick.ReceiveCompleteAuraGimmick();
        }

        /// <summary>
        /// Delivers the outcome of a chase-action draw. Here the BattleManager check comes first,
        /// because a null payload is a valid message and not a reason to drop the event.
        /// </summary>
        private static void OnDrawChaseAction(object content)
        {
            var battleManager = SingletonMonoBehaviour<BattleManager>.Instance;
            if(battleManager == null)
            {
                return;
            }

            if(content == null)
            {
                // A null payload is passed on as a null position rather than being ignored, so the
                // receiver is still told the draw happened.
                battleManager.ChaseAction.ReceiveDrawedChaseAction(null);
            }
            else
            {
                var parameter = content.HandleEvent<DrawChaseAction>();
                // The decoded DeckPosition value is cast to the enum before delivery.
                battleManager.ChaseAction.ReceiveDrawedChaseAction((DeckPosition)parameter.DeckPosition);
            }
        }

        /// <summary>
        /// Records that the sending user is ready for the chase chance.
        /// </summary>
        private static void OnReadySelfChaseChance(int senderUid)
        {
            var battleManager = SingletonMonoBehaviour<BattleManager>.Instance;
            if (battleManager == null)
            {
                return;
            }

            battleManager.ChaseAction.ReceiveReadySelfChaseChance(senderUid);
        }

        /// <summary>
        /// Has no payload and no sender. It signals that the chase chance is ready.
        /// </summary>
        private static void OnReadyChaseChance()
        {
            var battleManager = SingletonMonoBehaviour<BattleManager>.Instance;
            if (battleManager == null)
            {
                return;
            }

            battleManager.ChaseAction.ReceiveReadyChaseChance();
        }

        /// <summary>
        /// Has no payload. It signals that the chase chance succeeded.
        /// </summary>
        private static void OnChaseChanceSucceed()
        {
            var battleManager = SingletonMonoBehaviour<BattleManager>.Instance;
            if (battleManager == null)
            {
                return;
            }

            battleManager.ChaseAction.ReceiveChaseChanceSucceed();
        }

        /// <summary>
        /// Reports, per deck position, how the chase action ended for the sending user. The payload
        /// decodes to a dictionary from DeckPosition to ChaseActionResultType, which is passed on
        /// as is.
        /// </summary>
        public void OnExitChaseAction(int senderUid, object content)
        {
            if(content == null)
            {
                return;
            }

            Dictionary<DeckPosition, ChaseActionResultType> resultTypes = content.HandleEvent<Dictionary<DeckPosition, ChaseActionResultType>>();

            var battleManager = SingletonMonoBehaviour<BattleManager>.Instance;
            if(battleManager == null)
            {
                return;
            }

            battleManager.ChaseAction.ReceiveExitChaseAction(senderUid, resultTypes);
        }

        /// <summary>
        /// Delivers chase-attack results. The payload is not null-checked first, and a null decoded
        /// array is passed on as null attacks instead of being dropped.
        /// </summary>
        public void OnExecuteChaseAttack(object content)
        {
            AttackCalculation[] results = content.HandleEvent<AttackCalculation[]>();

            AttackResultDto[] attacks = results != null ? results.Select(x => x.ConvertToShared()).ToArray() : null;

            var battleManager = SingletonMonoBehaviour<BattleManager>.Instance;
            if(battleManager == null)
            {
                return;
            }

            battleManager.ChaseAction.ReceiveExecuteChaseAttack(attacks);
        }

        /// <summary>
        /// Has no payload. It forwards a continue request to the battle result motion.
        /// </summary>
        public void OnContinue()
        {
            var battleManager = SingletonMonoBehaviour<BattleManager>.Instance;
            if (battleManager == null)
            {
                return;
            }

            battleManager.BattleResultCutInController.BattleResultMotion.ReceiveContinue();
        }

        /// <summary>
        /// Records that the sending user is ready for the heart absorb step.
        /// </summary>
        public void OnReadyHeartAbsorbed(int senderUid)
        {
            var battleManager = SingletonMonoBehaviour<BattleManager>.Instance;
            if(battleManager == null)
            {
                return;
            }

            battleManager.Heart.ReceiveReadySelfAbsorbeHeart(senderUid);
        }

        /// <summary>
        /// Announces which deck positions absorbed hearts. The int array payload is unboxed to
        /// DeckPosition and copied with ToArray before the BattleManager check, and there is no
        /// null check on content.
        /// </summary>
        public void OnHeartAbsorbed(object content)
        {
            DeckPosition[] deckPositions = content.HandleEvent<int[]>().Cast<DeckPosition>().ToArray();

            var battleManager = SingletonMonoBehaviour<BattleManager>.Instance;
            if(battleManager == null)
            {
                return;
            }

            battleManager.Heart.ReceiveReadyAllAbsorbeHeart(deckPositions);
        }

        /// <summary>
        /// Shows a stamp message from another user. The UI singleton is tested with the Unity bool
        /// conversion, so a destroyed UI root skips display. The numeric Category is cast to
        /// StampCategoryType before the stamp view is called.
        /// </summary>
        private static void OnStamp(object content)
        {
            if (content == null)
            {
                return;
            }

            var message = content.HandleEvent<StampMessage>();

            if (SingletonMonoBehaviour<UIRootManager>.Instance)
            {
                SingletonMonoBehaviour<UIRootManager>.Instance.StampView.CreateStampMessage(message.UserId, message.Name, (StampCategoryType) message.Category, message.Id);
            }
        }
    }
}
