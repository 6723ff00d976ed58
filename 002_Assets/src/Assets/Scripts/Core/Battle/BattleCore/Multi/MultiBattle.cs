/*
 * Runs the multiplayer battle flow over the Photon room. Start plays the transition and the enemy
 * encounter, then a chained run switches the room to BattleScene and polls until every player
 * reports that scene, handing departed users' entries to the host before the cut-in. Moving to the
 * next battle is a handshake: each client sends its readiness once, and only the host gathers uids
 * in a dictionary. When every current player uid is present, the host changes the play user and
 * broadcasts. On that broadcast each client clears its guard and starts the move, and the host
 * also clears the dictionary.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Components.Common;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.MultiQuest;
using UniRx;
using UnityEngine;
using Assets.Scripts.Core.Battle.BattleCore.Yielder;
using System.Linq;

namespace Assets.Scripts.Core.Battle.BattleCore.Multi
{
    public class MultiBattle : Battle
    {
        public override bool IsBattleLoaded { get; set; }

        public override bool IsPreparingReadyNextBattle { get; protected set; }

        /// <summary>
        /// Fetched once when the object is built, whereas IsHost reads the singleton instance again
        /// on every access.
        /// </summary>
        private readonly MultiQuestPhotonManager _multiQuestPhotonManager = SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance;

        private bool IsHost => SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Room.IsHost;

        /// <summary>
        /// Host-only tally of player uids that reported readiness for the next battle; only key
        /// presence is checked, and the stored value is always true.
        /// </summary>
        private readonly Dictionary<int, bool> _nextBattleReadyDictionary = new Dictionary<int, bool>();

        /// <summary>
        /// 開始演出後、通信同期後にBattleSceneを開始し終わるまで
        /// 通信待機を開始
        /// </summary>
        public override void Start()
        {
            System.Action transitionEndAction;

            SingletonMonoBehaviour<UIRootManager>.Instance.OnMenuDisable(true);
            SingletonMonoBehaviour<UIRootManager>.Instance.OnChangeCommand(false, true);
            SingletonMonoBehaviour<UIRootManager>.Instance.FullScreenForeGrand.SetActive(false);
            // In gimmick mode the gimmick's start routine is placed ahead of the scene change in
            // the array handed to StartCoroutineContinue.
            var isGimmickMode = BattleManager.Battle.StageGimmick.IsActivating;
            if (isGimmickMode) {
                // ギミックステージの場合はこちら
                var encountEnd01 = BattleManager.Battle.StageGimmick.BattleStartRoutine();
                var encountEnd02 = BattleManager.ConvertToCoroutine(() =>
                {
                    // ロードが終わる前にシーンを移動
                    this._multiQuestPhotonManager.Room.ChangeScene("BattleScene");
                });

                transitionEndAction = () => {
                    BattleManager.StartCoroutineContinue(new[] { encountEnd01, encountEnd02, LoadCompletedBattleScene() });
                    return;
                };
            }
            else {
                var encountEnd02 = BattleManager.ConvertToCoroutine(() =>
                {
                    // ロードが終わる前にシーンを移動
                    this._multiQuestPhotonManager.Room.ChangeScene("BattleScene");
                });

                transitionEndAction = () => {
                    BattleManager.StartCoroutineContinue(new[] { encountEnd02, LoadCompletedBattleScene() });
                    return;
                };
            }

            PrepareEnemyEncount();

            var transitionController =
                SingletonMonoBehaviour<BattleResourceManager>.Instance
                    .Spawn<TransitionController>(
                        SingletonMonoBehaviour<BattleResourceManager>.Instance.TransitionPrefab,
                        SingletonMonoBehaviour<BattleResourceManager>.Instance.GameResultFrontPanel);
            transitionController.transform.SetAsFirstSibling();
            transitionController.gameObject.SetActive(true);

            // Added after the coroutine launch, so the combined delegate first starts the chain
            // and then destroys the transition spawned above.
            transitionEndAction += () =>
            {
                Object.Destroy(transitionController.gameObject);
            };

            SingletonMonoBehaviour<UIRootManager>.Instance.TransitionController.AnimationActive(
                () =>
            {
                BattleManager.StartCoroutine(EnemyEncount(transitionEndAction));
                return;
            });

        }

        /// <summary>
        /// BattleSceneのロードが終了
        /// </summary>
        private IEnumerator LoadCompletedBattleScene()
        {
            SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.CreateActorIds();
            // Resumes Photon message processing so room events are dispatched to this client
            // again.
            PhotonNetwork.isMessageQueueRunning = true;
            yield return BattleYielders.WaitForSeconds(1.5f);

            // ステイアラートを表示
            SingletonMonoBehaviour<UIRootManager>.Instance.CreateMultiStayAlert();

            while (true)
            {
                // RoomUsers may hold several entries with the same uid, which is why departed
                // users are made distinct by uid below.
                var oldPlayers = _multiQuestPhotonManager.RoomUsers
                    .Select(x => x.Value).ToArray();

                var players = _multiQuestPhotonManager.Room.GetPlayerList();

                var leftUsers = oldPlayers
                    .Where(x => !players.Any(y => y.Uid == x.Uid))
                    .Distinct(x => x.Uid).ToArray();

                // Each departed user's entries are given the host's uid and name, so on the next
                // poll they match a present player and are not handled again. Example: RoomUsers
                // uids {1,2,2} with players {1} yields uid 2 once, and both of its entries become
                // uid 1.
                for (var i = 0; i < leftUsers.Length; i++)
                {
                    var index = i;
                    var hostUid = SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Room.HostUid;
                    // First throws if no room user carries the host uid, so the host must have an
                    // entry in RoomUsers here.
                    var hostUser = SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.RoomUsers
                        .First(x => x.Value.Uid == hostUid);

                    var leftUserCharacters = SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.RoomUsers
                        .Where(x => x.Value.Uid == leftUsers[index].Uid).ToArray();

                    leftUserCharacters.ForEach(x =>
                    {
                        x.Value.Uid = hostUid;
                        x.Value.UserName = hostUser.Value.UserName;
                    });

                    // Passes the order number of the first reassigned entry together with the
                    // host's own order number.
                    SingletonMonoBehaviour<UIRootManager>.Instance.UiOrderController.OnLeaveUser(
                        hostUid, hostUser.Value.UserName, leftUserCharacters.First().Value.OrderNumber, hostUser.Value.OrderNumber);
                }


                // 各ユーザーの準備ができたかのチェック
                if (players.All(x => x.SceneState == "BattleScene"))
                {
                    // This is the loop's only exit; All over an empty player list is true, so an
                    // empty list also ends the wait.
                    break;
                }

                yield return BattleYielders.WaitForSeconds(1.5f);
            }

            IsBattleLoaded = true;
            SingletonMonoBehaviour<UIRootManager>.Instance.DestroyMultiStayAlert();

            #region カットインの演出
            // Only the host gets the player cut-in, a fresh play timer and command input; other
            // clients get the friend cut-in and an enabled menu, while commands stay as Start set
            // them.
            if (IsHost)
            {
                BattleManager.Turn.OnShowCutInAnimation(Turn.CutInType.Player);
                BattleManager.Turn.ResetRestPlayTime(true);
                SingletonMonoBehaviour<UIRootManager>.Instance.OnMenuEnable();
                SingletonMonoBehaviour<UIRootManager>.Instance.OnChangeCommand(true, true);
            }
            else
            {
                BattleManager.Turn.OnShowCutInAnimation(Turn.CutInType.Friend);
                SingletonMonoBehaviour<UIRootManager>.Instance.OnMenuEnable();
            }
            #endregion
        }

        public override bool Init(int battleId, bool isRestart)
        {
            // Always passes false for isRestart to the base, whatever the caller gave.
            var result = base.Init(battleId, false);
            BattleManager.Turn.ResetRestPlayTime(false);

            return result;
        }

        /// <summary>
        /// Keeps MoveNextBattle from sending readiness twice; it is cleared only when the all-ready
        /// message is received.
        /// </summary>
        private bool IsMoveNextBattle { get; set; }

        /// <summary>
        /// 次のバトルへ
        /// </summary>
        protected override void MoveNextBattle()
        {
            if (IsMoveNextBattle)
            {
                return;
            }

            IsMoveNextBattle = true;
            BattleManager.Turn.ResetRestPlayTime(false);
            SendReadySelfNextBattle();
        }

        /// <summary>
        /// 自身が次のバトルへ行く準備ができたことを送信
        /// </summary>
        public override void SendReadySelfNextBattle()
        {
            SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Events.SendReadySelfBattle();
        }

        /// <summary>
        /// 自身以外の誰かが次のバトルへ行く準備ができたとき
        /// </summary>
        public override void ReceiveReadySelfNextBattle(int readyUid)
        {
            // Only the host tallies readiness; other clients ignore these messages.
            if (!IsHost)
            {
                return;
            }

            IsPreparingReadyNextBattle = true;
            // Repeated messages from one uid just overwrite the same key.
            _nextBattleReadyDictionary[readyUid] = true;
            ReceiveReadySelfNextBattle();
        }

        /// <summary>
        /// 自身が次のバトルへ行く準備ができたとき
        /// </summary>
        public override void ReceiveReadySelfNextBattle()
        {
            var battleUids = SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Room.GetPlayerList()
                .Select(x => x.Uid).ToArray();

            // Checked against the live player list, so a player who has left is no longer
            // required. Example: players {10,20,30} with keys {10,20} returns here; once 30
            // arrives, the host sends the all-ready message.
            if (!battleUids.All(uid => _nextBattleReadyDictionary.ContainsKey(uid)))
            {
                return;
            }

            IsPreparingReadyNextBattle = false;
            SendReadyAllNextBattle();
        }

        /// <summary>
        /// 全員が次のバトルへの準備ができたことを送信
        /// </summary>
        public override void SendReadyAllNextBattle()
        {
            // The play user is changed before sending, so the message carries the new PlayUserId
            // and OrderNumber for every receiver to apply.
            BattleManager.Turn.ChangePlayUser();
            SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Events.SendReadyAllNextBattle(BattleManager.Battle.CurrentBattleCount, BattleManager.Turn.PlayUserId, BattleManager.Turn.OrderNumber);
        }

        /// <summary>
        /// 全員が次のバトルへの準備ができたことを受信
        /// </summary>
        public override void ReceiveReadyAllNextBattle(int currentBattleCount, int playerUserId, int orderNumber)
        {
            // Cleared before the move starts so a later MoveNextBattle call can send readiness
            // again.
            IsMoveNextBattle = false;
            BattleManager.Turn.SetPlayerUserId(playerUserId, orderNumber);
            BattleManager.StartCoroutine(MoveNextBattleCoroutine(currentBattleCount));

            if (IsHost)
            {
                // The host empties its tally so the next round starts fresh.
                _nextBattleReadyDictionary.Clear();
            }
        }
    }
}
