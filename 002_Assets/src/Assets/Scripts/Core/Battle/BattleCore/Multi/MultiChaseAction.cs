/*
 * Runs the chase action across every player in a multiplayer room by pairing each step with a Send
 * call and a matching Receive handler. The host draws whether a chase chance happens and which
 * enemy it targets, then broadcasts the result. It then collects one ready report per user id and,
 * once every player in the room has reported, broadcasts the all-ready signal that releases the
 * wait loop in ExecutePlayerTurnChangeRoutine. After the action, each client sends the results for
 * its own deck positions. The host merges them, waits until every player has exited, computes the
 * attack once and broadcasts it for every client to play.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Components.MultiQuestSceneName;
using Assets.Scripts.Components.MultiQuestSceneName.PhotonVersion;
using Assets.Scripts.Core.Battle.BattleCore.Yielder;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Core;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.MultiQuest;

namespace Assets.Scripts.Core.Battle.BattleCore.Multi
{
    public class MultiChaseAction : ChaseAction
    {
        /// <summary>
        /// Ready reports keyed by user id. Only the presence of a key is checked, and the stored
        /// value is always true. The dictionary is cleared once every player in the room has
        /// reported.
        /// </summary>
        private readonly Dictionary<int, bool> _readyDictionary = new Dictionary<int, bool>();
        /// <summary>
        /// Results from all users merged by deck position. A later report for the same position
        /// replaces the earlier one. CalculateChaseAttack reads this table for each attacker's
        /// buff.
        /// </summary>
        private readonly Dictionary<DeckPosition, BattleConst.ChaseActionResultType> _chaseActionAllResults = new Dictionary<DeckPosition, BattleConst.ChaseActionResultType>();
        /// <summary>
        /// User ids that have reported the end of the action. A user who reports twice is listed
        /// twice, and the all-exited check still works.
        /// </summary>
        private readonly List<int> _chaseActionExitUsers = new List<int>();

        public MultiChaseAction(int totalPerfectCount)
            : base(totalPerfectCount)
        {

        }

        /// <summary>
        /// Set by ReceiveReadyChaseChance and polled by ExecutePlayerTurnChangeRoutine. It is reset
        /// at the end of that routine so that the next turn waits again.
        /// </summary>
        private bool IsReady { get; set; }

        private bool IsHost
        {
            get
            {
                return SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Room.IsHost;
            }
        }

        public override bool IsPreparingReady { get; set; }

        public override bool IsPreparingReadyExit { get; set; }

        /// <summary>
        /// The flag is ignored: only the host broadcasts, and the local base state changes only in
        /// ReceiveChaseChanceSucceed. A call on a non-host client therefore has no effect.
        /// </summary>
        public override void ChangeChanceSucceed(bool isChanceSucceed)
        {
            if (!this.IsHost)
            {
                return;
            }

            this.SendChaseChanceSucceed();
        }

        public override void SendChaseChanceSucceed()
        {
            SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Events.SendChaseChanceSucceed();
        }

        /// <summary>
        /// Applies success to the base state as true, whatever flag was passed to
        /// ChangeChanceSucceed on the host.
        /// </summary>
        public override void ReceiveChaseChanceSucceed()
        {
            base.ChangeChanceSucceed(true);
        }

        public override IEnumerator ExecutePlayerTurnChangeRoutine()
        {
            this.Initialize();

            // ----------------------------------------
            // 斜線演出，戦闘結果テーブル転送
            // ホストのみ処理
            // ---------------------------------------- 
            if (this.IsHost)
            {
                // True when at least one attacking character lacks the 麻痺 state. If there is none,
                // no chance is drawn, but SendDrawChaseAction still runs so that every client goes
                // through the ready handshake.
                var existNormalStateCharacter = this.BattleManager.GetAttackCharacterController(x => !x.Character.HasAbnormalState(BattleConst.CharacterAbnormalState.麻痺)).Any();
                if (ChaseExclamationController != null && ChaseExclamationController.gameObject.activeSelf)
                {
                    ChaseExclamationController.gameObject.SetActive(false);
                }

                if (existNormalStateCharacter && !this.BattleManager.AuraGimmick.IsActivating)
                {
                    // 演出抽選
                    this.TryDrawChanceChaseAction();
                }

                // いずれかの敵の演出抽選結果取得
                this.SendDrawChaseAction();
            }

            // Every client, the host included, polls here every 0.5 seconds. It leaves the loop
            // only when ReceiveReadyChaseChance sets IsReady, which follows the host seeing a
            // ready report from each player in the room.
            while (this.IsReady == false)
            {
                yield return BattleYielders.WaitForSeconds(0.5f);
            }

            // ReceiveDrawedChaseAction sets this flag on every client, so all players show the
            // exclamation for the same draw.
            if (this.IsChanceChaseAction == true)
            {
                // 斜線演出表示
                yield return this.BattleManager.StartCoroutine(this.OnShowChaseExclamation());
            }

            this.IsReady = false;
        }

        /// <summary>
        /// Encodes the draw as the target enemy's deck position cast to int, or as null when no
        /// chance was drawn. The receiver maps null back to no chance.
        /// </summary>
        public override void SendDrawChaseAction()
        {
            var events = SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Events;

            int? deckPosition;
            if (this.IsChanceChaseAction)
            {
                deckPosition = (int)this.TargetCharacterController.Character.DeckPosition;
            }
            else
            {
                deckPosition = null;
            }

            events.SendDrawChaseAction(deckPosition);
        }

        public override void ReceiveDrawedChaseAction(DeckPosition? deckPosition)
        {
            if (!deckPosition.HasValue)
            {
                this.IsChanceChaseAction = false;
            }
            else
            {
                this.IsChanceChaseAction = true;
                // Picks the first enemy at the broadcast deck position. First throws if no enemy
                // is there, so the position must name an existing enemy on this client.
                this.TargetCharacterController = this.BattleManager.Enemies.First(x => x.Character.DeckPosition == deckPosition.GetValueOrDefault() && deckPosition.HasValue);
            }

            // After applying the draw, each client reports itself ready to the host.
            this.SendReadySelfChaseChance();

        }

        public override void SendReadySelfChaseChance()
        {
            // 準備完了状態送信
            SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Events.SendReadySelfChaseChance();
        }

        /// <summary>
        /// Non-host clients ignore ready reports. On the host, IsPreparingReady stays true from the
        /// first report until every player has reported.
        /// </summary>
        public override void ReceiveReadySelfChaseChance(int readyUserId)
        {
            if (!this.IsHost)
            {
                return;
            }
            // ----------------------------------------
            // ホストのみ実効
            // 全員準備完了判定開始
            // ---------------------------------------- 
            this.IsPreparingReady = true;

            // A repeated report from the same user only sets the flag again, so that user counts
            // once.
            if (this._readyDictionary.ContainsKey(readyUserId))
            {
                this._readyDictionary[readyUserId] = true;
            }
            else
            {
                this._readyDictionary.Add(readyUserId, true);
            }

            this.ReceiveReadySelfChaseChance();
        }

        /// <summary>
        /// Completes only when every uid in the current player list has a key; keys for users who
        /// are no longer listed do not block it. For example, with players 5 and 9, a report from 5
        /// returns early, and the later report from 9 clears the flags and broadcasts readiness.
        /// </summary>
        public override void ReceiveReadySelfChaseChance()
        {

            var uids = SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Room.GetPlayerList()
                .Select(x => x.Uid)
                .ToArray();

            if (!uids.All(uid => this._readyDictionary.ContainsKey(uid)))
            {
                return;
            }

            // ----------------------------------------
            // ホストのみ実効
            // 準備完了判定終了
            // ---------------------------------------- 
            this.IsPreparingReady = false;
            this._readyDictionary.Clear();

            // ----------------------------------------
            // 斜線演出準備完了送信
            // ホストのみ実効
            // ---------------------------------------- 
            this.SendReadyChaseChance();
        }

        public override void SendReadyChaseChance()
        {
            // 準備完了送信
            SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Events.SendReadyChaseChance();
        }

        public override void ReceiveReadyChaseChance()
        {
            // ----------------------------------------
            // ターン遷移開始
            // ---------------------------------------- 
            this.IsReady = true;
        }

        public override void Execute()
        {
            // If the battle is already judged as ended, the chance is marked failed and nothing
            // else runs.
            if (this.BattleManager.Battle.IsJudgeEnd)
            {
                base.ChangeChanceSucceed(false);
                return;
            }

            this.IsExecuting = true;
            // ----------------------------------------
            // フィーバーと斜線判定
            // ----------------------------------------
            var deckPositions = SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.RoomUsers
                .Where(x => x.Value.Uid == SingletonMonoBehaviour<BattleDataHolder>.Instance.Uid)
                .Select(x => x.Key)
                .ToArray();

            // Seeds a None result for each living attacker this user owns. Exit sends this
            // dictionary, so this client's report holds only its own characters.
            this.ChaseActionResult = this.BattleManager.GetAttackCharacterController(x => x.Character.IsAlive.Value && deckPositions.Contains(x.Character.DeckPosition))
                .ToDictionary(x => x.Character.DeckPosition, y => BattleConst.ChaseActionResultType.None);

            // The battle animation stays paused until ReceiveExecuteChaseAttack resumes it.
            this.BattleManager.AnimationPause();

            RootManager.OnExecuteChaseAction();
            RootManager.OnChangeCommand(false, false);
        }

        public override void Exit()
        {
            // 演出終了通知
            this.SendExitChaseAction();
        }

        // ----------------------------------------
        // 演出終了処理
        // 全員終了通知
        // ---------------------------------------- 
        public override void SendExitChaseAction()
        {
            // システム終了通知転送
            SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Events.SendExitChaseAction(this.ChaseActionResult);
        }

        /// <summary>
        /// On the host only, merges one user's results into the shared table and records that user
        /// as exited, then runs the all-exited check.
        /// </summary>
        public override void ReceiveExitChaseAction(int readyUserId, Dictionary<DeckPosition, BattleConst.ChaseActionResultType> chaseResults)
        {
            if (!this.IsHost)
            {
                return;
            }

            // ----------------------------------------
            // ホストのみ実効
            // 全員終了判定開始
            // ---------------------------------------- 
            this.IsPreparingReadyExit = true;
            foreach (var kvp in chaseResults)
            {
                if (this._chaseActionAllResults.ContainsKey(kvp.Key))
                {
                    this._chaseActionAllResults[kvp.Key] = kvp.Value;
                }
                else
                {
                    this._chaseActionAllResults.Add(kvp.Key, kvp.Value);
                }
            }

            this._chaseActionExitUsers.Add(readyUserId);

            this.ReceiveExitChaseAction();
        }

        public override void ReceiveExitChaseAction()
        {
            var uids = SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Room.GetPlayerList().Select(x => x.Uid).ToArray();

            // Returns until every uid in the current player list has exited. Then the host
            // computes the attack once from the merged table, sends it, and only afterwards lowers
            // IsPreparingReadyExit.
            if (!uids.All(x => this._chaseActionExitUsers.Contains(x)))
            {
                return;
            }

            // 斜線演出でのダメージ計算
            // 全員終了確認済のため、ここでダメージ計算

            var attackResults = this.CalculateChaseAttack(this._chaseActionAllResults);
            this.SendExecuteChaseAttack(attackResults);
            this.IsPreparingReadyExit = false;
        }

        public override void SendExecuteChaseAttack(AttackResultDto[] attackResults)
        {
            // 攻撃データ送信
            SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Events.SendExecuteChaseAttack(attackResults);
        }

        /// <summary>
        /// Runs on every client. It resumes the animation paused in Execute and clears the chance
        /// state. With null results it starts the exit routine; otherwise it plays the attack and
        /// empties the merge table and exit list for the next action.
        /// </summary>
        public override void ReceiveExecuteChaseAttack(AttackResultDto[] attackResults)
        {
            // ----------------------------------------
            // 終了通知
            // 全員終了判定開始
            // ---------------------------------------- 
            this.BattleManager.AnimationResume();
            this.RestChanceTime = 0;
            this.IsChanceChaseAction = false;

            if (attackResults == null)
            {
                this.BattleManager.StartCoroutine(this.ExitChaseAttack());
            }
            else
            {
                this.ExecuteChaseAttack(attackResults);

                this._chaseActionAllResults.Clear();
                this._chaseActionExitUsers.Clear();
            }
        }

        public override BattleArithmeticParameter CalculateChaseAttack(BattleArithmeticParameter parameter)
        {
            // Looks up the merged result for this attacker's deck position; the indexer throws if
            // no one reported that position. The buff for that result type, for example
            // ChaseAttackBuff[None] for a character left untouched, is added to AttackPowerBuff.
            // The same parameter object is then returned.
            var type = this._chaseActionAllResults[parameter.DeckPosition];
            parameter.AttackPowerBuff += ChaseAttackBuff[type];
            return parameter;
        }
    }
}
