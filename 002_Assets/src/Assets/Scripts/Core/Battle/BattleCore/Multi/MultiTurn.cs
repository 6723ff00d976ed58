/*
 * Keeps turn order in a multiplayer battle, where room users act one after another by order
 * number. A turn change is a handshake. A client asks through SendReadyChangeTurn, the host
 * collects ready flags from every listed player, SendChangeTurn picks the user and broadcasts, and
 * ReceiveChangeTurn applies it everywhere. At the start of a player turn, InitEndRoutine waits
 * until every player reports completion before it updates the command UI. The active user's client
 * runs a 60-second countdown that pauses while actions execute. When the time runs out, it asks
 * the host to run automatic attacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Battle.BattleCore.Yielder;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;
using UnityEngine;
using Burst.Shared.Dto.MultiQuest;

namespace Assets.Scripts.Core.Battle.BattleCore.Multi
{
    public class MultiTurn : Turn
    {
        /// <summary>
        /// Starts at 1 and is replaced by values from the host or from ChangePlayUser.
        /// </summary>
        private int _orderNumber;
        private int _playUserId;
        private float _restPlayTime;
        /// <summary>
        /// Keyed by user id and filled only on the host; cleared once every listed player has
        /// reported ready.
        /// </summary>
        private readonly Dictionary<int, bool> _readyChangeTurnDictionary              = new Dictionary<int, bool>();
        /// <summary>
        /// Filled on every client by ReceiveCompletedChangeTurn, so reports from faster clients may
        /// arrive before this client starts waiting.
        /// </summary>
        private readonly Dictionary<int, bool> _completedChangeTurnDictionary          = new Dictionary<int, bool>();
        /// <summary>
        /// Kept so ResetRestPlayTime can stop a running countdown before starting another.
        /// </summary>
        private          Coroutine             _countDownCoroutine                     = null;
        private bool IsHost { get { return SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Room.IsHost; } }
        public MultiTurn(int turnCount) : base(turnCount)
        {
            // First throws if no room user has order number 1.
            _playUserId = SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.RoomUsers.Values.First(x => x.OrderNumber == 1).Uid;
            _orderNumber = 1;
        }
        /// <summary>
        /// True from sending a ready request until ReceiveChangeTurn, so Change sends at most one
        /// request per turn change.
        /// </summary>
        private bool IsReayChangeTurnSending { get; set; }
        public override bool IsPreparingReadyChange { get; set; }
        public override int OrderNumber { get { return _orderNumber; } }
        public override int PlayUserId { get { return _playUserId; } }
        public override float RestPlayTime { get { return _restPlayTime; } }
        public override bool IsMine { get { return PlayUserId == SingletonMonoBehaviour<BattleDataHolder>.Instance.Uid; } }

        public override void Init(bool isPlayer, bool isShowCutIn, bool isBattleStart, bool isRestart, Action completeAction = null)
        {
            // Combined delegates run in order, so this runs after any action passed in. It passes
            // !isPlayer, so the countdown coroutine starts only when isPlayer is false; otherwise
            // the time is just reset to 60.
            completeAction += () => 
            {
                if (IsMine)
                {
                    ResetRestPlayTime(!isPlayer);
                }

                SingletonMonoBehaviour<UIRootManager>.Instance.UiOrderController.OnChangePlayUser(_orderNumber);
            };

            base.Init(isPlayer, isShowCutIn, isBattleStart, isRestart, completeAction);
        }

        protected override IEnumerator InitEndRoutine(BattleConstBase.PlayerType playerType)
        {
            // プレイヤーのターンの場合、状態異常のないアタッカーを勝手にくっつける
            if (playerType == BattleConstBase.PlayerType.Player)
            {
                // The menu check ignores whether the character is alive, while the deck positions
                // below also require being alive.
                var existNormalStateCharacter 
                    = BattleManager.GetAttackCharacterController(x => !x.Character.HasAbnormalState(BattleConstBase.CharacterAbnormalState.麻痺)).Any();
                var deckPositions 
                    = BattleManager.GetAttackCharacterController(x => x.Character.IsAlive.Value && !x.Character.HasAbnormalState(BattleConstBase.CharacterAbnormalState.麻痺))
                                    .Select(x => x.Character.DeckPosition)
                                    .ToArray();

                // Announces completion, then polls every 0.5 seconds until every player in the
                // room list has an entry.
                SendCompletedChangeTurn();
                yield return null;

                while (true)
                {
                    var players = SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Room.GetPlayerList();
                    if (players.All(player => _completedChangeTurnDictionary.ContainsKey(player.Uid)))
                    {
                        break;
                    }

                    yield return BattleYielders.WaitForSeconds(0.5f);
                }
                // Cleared so the next player turn waits for fresh reports.
                _completedChangeTurnDictionary.Clear();

                // これによってUIのスワップが行われる
                SingletonMonoBehaviour<UIRootManager>.Instance.OnInitTurn(deckPositions);
                
                if (existNormalStateCharacter)
                {
                    SingletonMonoBehaviour<UIRootManager>.Instance.OnMenuEnable();
                }
            }

            // プレイヤーの入れ替えできるキャラは割と早めで着地させたい
            IsChanging.Value = false;
        }

        /// <summary>
        /// The Friend cut-in is created before the base creates the others.
        /// </summary>
        public override void CreateCutIn()
        {
            var resourceManager = SingletonMonoBehaviour<BattleResourceManager>.Instance;

            // ターンのカットインのプレハブを作る
            CutIns[CutInType.Friend] = resourceManager.Spawn(resourceManager.FriendTurnPrefab, resourceManager.TurnCutInParent);
            base.CreateCutIn();
        }

        public override void OnShowCutInAnimation(CutInType cutInType)
        {
            // The Friend cut-in is only activated; other types use the base animation.
            if (cutInType == CutInType.Friend) CutIns[CutInType.Friend].gameObject.SetActive(true);
            else base.OnShowCutInAnimation(cutInType);
        }

        public override void Change()
        {
            // Ignored while this client's request is pending or a change is in progress.
            if (IsReayChangeTurnSending || IsChanging.Value) return;
            SendReadyChangeTurn();
        }

        protected override void OnTurnChangeAnimation(bool isPlayer)
        {
            if (isPlayer)
            {
                // On player turns, the active user's client shows the Player cut-in and the other
                // clients show Friend.
                BattleManager.Turn.OnShowCutInAnimation(IsMine ? CutInType.Player : CutInType.Friend);
            }
            else
            {
                BattleManager.Turn.OnShowCutInAnimation(CutInType.Enemy);
            }
        }

        public override void SendReadyChangeTurn()
        {
            // 準備中であることを監視するために
            IsReayChangeTurnSending = true;
            SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Events.SendReadyChangeTurn();
        }
        public override void ReceiveReadyChangeTurn(int readyUserId)
        {
            if (!IsHost) return;

            IsPreparingReadyChange = true;
            // Dictionary.Add throws if the same user id arrives again before the set is cleared.
            _readyChangeTurnDictionary.Add(readyUserId, true);

            ReceiveReadyChangeTurn();
        }

        public override void ReceiveReadyChangeTurn()
        {
            int[] uids = SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Room.GetPlayerList().Select(x => x.Uid).ToArray();
            // Returns until every user in the current player list has reported; stale ids of users
            // who left do not matter.
            if (!uids.All(uid => _readyChangeTurnDictionary.ContainsKey(uid))) return;

            IsPreparingReadyChange = false;
            _readyChangeTurnDictionary.Clear();
            SendChangeTurn(IsPlayer.Value);
        }

        public override void SendChangeTurn(bool isPlayer)
        {
            if (!IsHost) return;

            // The play user advances when isPlayer is false or IsContinued is true. Otherwise the
            // current user and order are broadcast unchanged.
            if (!isPlayer || IsContinued) ChangePlayUser();
            SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Events.SendChangeTurn(isPlayer, PlayUserId, OrderNumber);
        }
        public override void ReceiveChangeTurn(bool isPlayer, int playUserId, int orderNumber)
        {
            IsReayChangeTurnSending = false;
            _playUserId = playUserId;
            _orderNumber = orderNumber;

            Change(isPlayer);
        }

        public override void ChangePlayUser()
        {
            var users = SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.RoomUsers.Values.Distinct(x => x.OrderNumber).OrderBy(x => x.OrderNumber).ToArray();
            // Users sharing an order number count once. For example, with 3 order numbers, a Count
            // of 4 gives 4 % 3 + 1 = 2, and a Count of 3 gives 1.
            int orderNumber = Count.Value % users.Length + 1;

            _playUserId = users.First(x => x.OrderNumber == orderNumber).Uid;
            _orderNumber = orderNumber;
        }

        public override void SetPlayerUserId(int playerUserId, int orderNumber)
        {
            _playUserId = playerUserId;
            _orderNumber = orderNumber;
        }

        public override void ResetRestPlayTime(bool isExecuteCountDown)
        {
            // Only the active user's client keeps time.
            if (!IsMine) return;

            if (_countDownCoroutine != null) BattleManager.StopCoroutine(_countDownCoroutine);
            _restPlayTime = 60f;
            if (isExecuteCountDown)
            {
                _countDownCoroutine = BattleManager.StartCoroutine(OnCountDownRestTime());
            }
        }

        public override void SendCompletedChangeTurn()
        {
            SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Events.SendCompletedChangeTurn();
        }

        public override void ReceiveCompletedChangeTurn(int completedUserId)
        {
            _completedChangeTurnDictionary[completedUserId] = true;
        }

        /// <summary>
        /// Vibrates, waits 0.3 seconds, then subtracts frame time each frame while no action is
        /// running.
        /// </summary>
        private IEnumerator OnCountDownRestTime()
        {
            SingletonMonoBehaviour<VibrateController>.Instance.Vibrate(0.5f);
            yield return BattleYielders.WaitForSeconds(0.3f);

            while (RestPlayTime > 0)
            {
                // While any attack, skill, burst or chase executes, the time does not decrease.
                if (BattleManager.GetAttackCharacterControllers().Any(x => x.Attack.IsExecuting) 
                    || BattleManager.GetAttackCharacterControllers().Any(x => x.Skill != null && x.Skill.IsExecuting.Value)
                    || BattleManager.BurstAttackState.IsExecuting.Value
                    || BattleManager.BurstChainState.IsExecuting.Value
                    || BattleManager.ChaseAction.IsExecuting)
                {
                    yield return null;
                    continue;
                }

                float oldRestTime = _restPlayTime;
                _restPlayTime -= Time.deltaTime;

                // The display updates only when the whole-second part changes, for example from
                // 12.02 to 11.99.
                if ((int) oldRestTime != (int) _restPlayTime)
                {
                    SetRestPlayTime();
                }

                // 決着キャラ以外が出た場合、もしくは調整中の場合はそこでCoroutine終了
                if (BattleManager.Battle.BattleStatus.Value != BattleConstBase.BattleStatus.バトル中 || BattleManager.Battle.IsPreparingNextBattle.Value) yield break;

                // Clamps to zero, disables every command button, and asks the host to finish the
                // turn automatically.
                if (RestPlayTime <= 0f)
                {
                    _restPlayTime = 0f;
                    SetRestPlayTime();

                    SingletonMonoBehaviour<UIRootManager>.Instance.CommandControllers.ForEach(x => x.OnChangeCommandDisabled(true));
                    SendExecuteAuto();
                    yield break;
                }

                yield return null;
            }
        }

        private void SetRestPlayTime()
        {
            UIOrderPrefabController orderPrefab = SingletonMonoBehaviour<UIRootManager>.Instance.UiOrderController.PlayUserOrderPrefabController;
            if (orderPrefab) orderPrefab.SetRestPlayTime();
        }
        private void ExecuteAutoAttack()
        {
            // Takes alive, non-guarding attackers that still have attacks left, and calls
            // ExecuteAuto once per remaining count.
            var characters = BattleManager.GetAttackCharacterController(x => x.Character.IsAlive.Value && x.Attack.RestCount.Value > 0 && !x.IsGuard).ToArray();
            for (int i = 0; i < characters.Length; i++)
            {
                for (int j = 0; j < characters[i].Attack.RestCount.Value; j++)
                {
                    characters[i].Attack.ExecuteAuto();
                }
            }
        }

        public override void SendExecuteAuto()
        {
            // Only the client that timed out sends the request.
            if (!IsMine) return;
            SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Events.SendExecuteAutoAttack();
        }
        public override void ReceiveExecuteAuto()
        {
            // Only the host runs auto attacks, and only during battle while no next battle is
            // being prepared.
            if (!IsHost) return;
            if (BattleManager.Battle.BattleStatus.Value != BattleConstBase.BattleStatus.バトル中 || BattleManager.Battle.IsPreparingNextBattle.Value) return;

            ExecuteAutoAttack();
        }
    }
}
